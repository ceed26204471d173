/*
 * XML namespace URIs kept as constants, because attribute arguments such as XmlElement's Namespace
 * must be compile-time constants.
 */
namespace AlveMex.Data
{
    public static class Namespaces
    {
        /// <summary>
        /// The namespace for this program's own elements, in which WrapPanel maps each of its child
        /// types.
        /// </summary>
        public const string AlveMexXaml = "http://schemas.thealvemex.com/winfx/2015/xaml";
        public const string MicrosoftPresentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        public const string MicrosoftXaml = "http://schemas.microsoft.com/winfx/2006/xaml";
        public const string MicrosoftDesign = "http://schemas.microsoft.com/expression/blend/2008";
        public const string MarkupCompatibility = "http://schemas.openxmlformats.org/markup-compatibility/2006";
    }
}
