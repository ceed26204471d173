/*
 * Names the two kinds of design target: a page or a view.
 */
namespace AlveMex.Designer.Data
{
    public enum DesignType
    {
        Page,
        View
    }
}
