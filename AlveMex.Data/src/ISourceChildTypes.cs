/*
 * Supplies a message plus a sequence of ISourceInfo entries describing child types.
 */
namespace AlveMex.Data
{
    using System.Collections.Generic;

    public interface ISourceChildTypes
    {
        string GetChildTypesMessage();
        IEnumerable<ISourceInfo> GetChildTypes();
    }
}
