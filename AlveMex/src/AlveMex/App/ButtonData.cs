/*
 * Plain data holder for a button's text, icon and click action.
 */
using Xamarin.Forms;

namespace AlveMex.App
{
    class ButtonData
    {
        public string Text { get; set; }

        public ImageSource Icon { get; set; }

        public System.Action Clicked { get; set; }
    }
}
