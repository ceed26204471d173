using System;

namespace dotMorten.Xamarin.Forms
{
    public sealed class AutoSuggestBoxSuggestionChosenEventArgs : EventArgs
    {
        /// <summary>
        /// Only this assembly can create it. SelectedItem is fixed at construction.
        /// </summary>
        internal AutoSuggestBoxSuggestionChosenEventArgs(Object selectedItem)
        {
            SelectedItem = selectedItem;
        }

        public Object SelectedItem {
			get;
		}
	}
}
