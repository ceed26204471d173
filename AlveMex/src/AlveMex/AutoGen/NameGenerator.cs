using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using AlveMex.Data;

namespace AlveMex.AutoGen
{
    static class NameGenerator
    {
        public static string GenerateDeviceSourceName(string requestedName, IEnumerable<BaseDeviceSource> additionalSources = null)
        {
            // The extra sources let names that are about to be added, but are not yet in
            // Devices.Current, be treated as taken.
            var allSources = additionalSources == null ? Devices.Current.Sources : Devices.Current.Sources.Concat(additionalSources);
            // A name is available only when no existing source has exactly that name. The
            // comparison is ordinal and case-sensitive, so "Lamp" and "lamp" do not collide.
            return Generate(requestedName, (name) => !allSources.Where((x) => x.Name == name).Any());
        }

        public static string Generate(string name, Func<string, bool> validateNameFunction)
        {
            string fuzzyName = Generate(name);
            return GetAvailableName(fuzzyName, validateNameFunction);
        }

        public static string GetAvailableName(string name, Func<string, bool> validateNameFunction)
        {
            string originalName = name;
            string checkName = originalName;
            int count = 0;
            // The first free name wins. The bare name is tried first, then the name with 1, 2, 3
            // and so on appended. For example, if "Lamp" and "Lamp1" are taken, the result is
            // "Lamp2". If the check never passes, this loop never ends.
            while(!validateNameFunction(checkName))
            {
                // While the check name isn't a valid name, keep incrementing the count variable.
                count++;
                checkName = originalName + count.ToString();
            }

            return checkName;
        }

        public static void ValidateName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new Exception($"The Name property cannot be empty.  Please enter a valid name.");
            }

            for(int x=0;x<name.Length;x++)
            {
                char currentChar = name[x];
                UnicodeCategory charClass = CharUnicodeInfo.GetUnicodeCategory(currentChar);

                switch(charClass)
                {
                    case UnicodeCategory.UppercaseLetter:
                    case UnicodeCategory.LowercaseLetter:
                        // These characters are allowed.
                        break;
                    case UnicodeCategory.DecimalDigitNumber:
                        // Digits are rejected only in the first position, so "Room2" passes but
                        // "2Room" throws.
                        if (x == 0)
                            throw new Exception("The first character of a Name cannot be a number.");
                        break;
                    default:
                        // Allow the underscore character for the rest of the name.
                        if(currentChar != '_' && currentChar != '.')
                            throw new Exception($"'{currentChar}' is not allowed.  Names can only contain alphanumeric & underscore characters.");
                        break;
                }
            }
        }

        /// <summary>
        /// This turns free text into a PascalCase identifier. Letters after a space or symbol are
        /// uppercased and the rest are lowercased, so "living room's lamp" becomes
        /// "LivingRoomsLamp".
        /// </summary>
        public static string Generate(string value)
        {
            string newVal = null;

            if (value != null)
            {
                StringBuilder sb = new StringBuilder();

                // A character is a synonym for first if:
                //  - we've encountered a space since our last letter (beginning of string counts as a space)
                //  - we've encountered an apostrophe since our last letter
                // we need to track apostrophes because this excludes possesives and contractions.
                bool isFirstLetter = true;

                foreach (char currChar in value)
                {
                    UnicodeCategory charClass = CharUnicodeInfo.GetUnicodeCategory(currChar);

                    switch (charClass)
                    {
                        case UnicodeCategory.UppercaseLetter:
                        case UnicodeCategory.LowercaseLetter:
                            // Append letter char, capitalising it as necessary
                            sb.Append(isFirstLetter ? char.ToUpper(currChar) : char.ToLower(currChar));
                            isFirstLetter = false;
                            break;
                        case UnicodeCategory.DecimalDigitNumber:
                            // Always accept digits
                            sb.Append(currChar);
                            // A digit restarts the word, so the letter after it is capitalised, as
                            // in "2nd" becoming "2Nd".
                            isFirstLetter = true;
                            break;
                        default:
                            // Any other character type
                            if (currChar == '_') // Allow underscored
                                sb.Append(currChar);

                            // If apostrophe, allow the next letter to be a first letter.
                            // If not, treat the next character as a first letter.
                            if (currChar == '\'' || currChar == '’')
                            {
                                isFirstLetter = false;
                            }
                            else
                            {
                                isFirstLetter = true;
                            }
                            break;
                    }
                }

                newVal = sb.ToString();
            }

            // Insist var name is not null and not only space
            if (string.IsNullOrWhiteSpace(newVal))
            {
                newVal = "_";
            }
            // Insist first character is a letter (or underscore)
            if (char.IsDigit(newVal[0]))
            {
                newVal = "_" + newVal;
            }
            return newVal;
        }
    }
}
