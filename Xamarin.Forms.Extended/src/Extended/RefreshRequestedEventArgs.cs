using System;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// Handled starts false and any handler may set it.
    /// </summary>
    public class RefreshRequestedEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }
}
