using AlveMex.App.PropertyControllers;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App
{
    /// <summary>
    /// A text entry; the text the user completes is written to the bound variable.
    /// </summary>
    internal sealed class TextBoxController : ViewController
    {
        private Entry Control => (Entry)View;

        public TextBoxController() : base(new Entry())
        {
            AddProperty("Text", new TextPropertyController(Entry.TextProperty));
            AddProperty("Foreground", new ColorPropertyController(Entry.TextColorProperty, Theme.ForegroundColor));
            AddProperty("FontSize", new FontSizePropertyController(Entry.FontSizeProperty));
            AddProperty("Keyboard", new KeyboardPropertyController(Entry.KeyboardProperty));

            Control.Completed += (s, e) =>
            {
                Properties["Text"].SetVariable(Control.Text, true);
            };
        }
    }
}
