/*
 * Attribute that tags any member with an EditorType chosen at construction and readable afterward.
 */
using System;

namespace AlveMex.Data
{
    [AttributeUsage(AttributeTargets.All)]
    public class EditorAttribute : Attribute
    {
        public EditorType EditorType { get; }

        public EditorAttribute(EditorType editorType)
        {
            EditorType = editorType;
        }
    }
}
