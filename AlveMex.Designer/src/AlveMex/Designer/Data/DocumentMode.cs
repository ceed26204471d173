/*
 * Lists the four document modes: Design, Xaml, and two split layouts.
 */
namespace AlveMex.Designer.Data
{
    public enum DocumentMode
    {
        Design,
        Xaml,
        VerticalSplit,
        HorizontalSplit
    }
}
