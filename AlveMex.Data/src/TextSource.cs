/*
 * Describes a text source for XmlSerializer through a literal Text attribute, a TextVariable
 * attribute and optional wrapper elements that list selector items and text arguments. Neither
 * list has an initializer, so each stays null when its wrapper element is missing.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class TextSource
    {
        #region Attributes
        [XmlAttribute]
        public string Text
        {
            set;
            get;
        }

        [XmlAttribute]
        public string TextVariable
        {
            get;
            set;
        }
        #endregion
        #region Elements
        [XmlArray("TextSource.TextSelector")]
        public List<TextSelectorItem> TextSelector
        {
            get;
            set;
        }

        [XmlArray("TextSource.TextArguments")]
        public List<TextArgument> TextArguments
        {
            get;
            set;
        }
        #endregion
    }
}
