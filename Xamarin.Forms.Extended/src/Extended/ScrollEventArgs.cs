using System;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// The range of items a GridView shows after scrolling.
    /// </summary>
    public class ScrollEventArgs : EventArgs
    {
        public ScrollEventArgs(int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            FirstVisibleItem = firstVisibleItem;
            VisibleItemCount = visibleItemCount;
            TotalItemCount = totalItemCount;
        }

        public int FirstVisibleItem { get; }

        public int VisibleItemCount { get; }

        public int TotalItemCount { get; }
    }
}
