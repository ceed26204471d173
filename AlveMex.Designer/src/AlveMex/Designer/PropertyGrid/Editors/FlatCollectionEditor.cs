using System;
using System.Collections.Generic;

namespace AlveMex.Designer.PropertyGrid.Editors
{
    /// <summary>
    /// What the collection editors add to a collection: a collection type listed here gets items
    /// of the mapped type; any other collection gets the element type of its ICollection&lt;T&gt;.
    /// </summary>
    public static class FlatCollectionEditor
    {
        public static readonly Dictionary<Type, Type> TypeMappings = new Dictionary<Type, Type>();
    }
}
