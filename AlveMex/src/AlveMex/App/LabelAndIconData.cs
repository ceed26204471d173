/*
 * Pairs a text label with an image source; both properties are marked to keep their names
 * unchanged.
 */
using System.Reflection;
using Xamarin.Forms;

namespace AlveMex.App
{
    class LabelAndIconData
    {
        [Obfuscation(Feature = "renaming", Exclude = true)]
        public string Text { get; set; }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public ImageSource Icon { get; set; }
    }
}
