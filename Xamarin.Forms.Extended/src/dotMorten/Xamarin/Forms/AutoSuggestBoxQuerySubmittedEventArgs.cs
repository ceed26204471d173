using System;

namespace dotMorten.Xamarin.Forms
{
    /// <summary>
    /// The constructor is internal, so only this assembly raises the event. Both values are fixed
    /// at construction.
    /// </summary>
    public sealed class AutoSuggestBoxQuerySubmittedEventArgs: System.EventArgs
	{
        internal AutoSuggestBoxQuerySubmittedEventArgs(string queryText, object chosenSuggestion)
        {
            QueryText = queryText;
            ChosenSuggestion = chosenSuggestion;
        }

        public Object ChosenSuggestion {
			get;
		}

        public string QueryText {
            get;
        }
	}
}
