using System;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// A ContentView that can be tapped like a button: the platform reports the tap through
    /// SendClicked.
    /// </summary>
    public class ContentButton : ContentView
    {
        public event EventHandler Clicked;

        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
