/*
 * A string-keyed dictionary of objects, adding only a parameterless constructor.
 */
using System.Collections.Generic;

sealed class StringObjectDictionary: Dictionary<string, object>
{
    public StringObjectDictionary()
    {
    }
}
