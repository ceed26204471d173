/*
 * A named internal variable whose default is held either as one string or as an array; the
 * two-argument constructor sets only the name and the scalar default.
 */
namespace AlveMex.Data
{
    public class LocalVariable : InternalVariable
    {
        public string DefaultValue { get; set; }
        public string[] DefaultArray { get; set; }

        public LocalVariable()
        {
        }

        public LocalVariable(string name, string defaultValue)
        {
            Name = name;
            DefaultValue = defaultValue;
        }
    }
}
