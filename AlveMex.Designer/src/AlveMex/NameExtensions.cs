using System;
using AlveMex.Data;

namespace AlveMex
{
    static class NameExtensions
    {
        /// <summary>
        /// Throws when the name breaks the name rules of NameProvider (a letter or underscore,
        /// then letters, digits or underscores).
        /// </summary>
        public static void ValidateName(this string name)
        {
            if (!NameProvider.IsValidName(name))
                throw new Exception(string.Format("ERROR - {0} is not a valid name", name));
        }
    }
}
