using System;

// The AutoSuggestBox stand-in (stubs/dotMorten.Xamarin.Forms.AutoSuggestBox) raises the events of these arguments.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("dotMorten.Xamarin.Forms.AutoSuggestBox")]

namespace dotMorten.Xamarin.Forms {

    /// <summary>
    /// Lets handlers tell typing apart from code-driven or suggestion-driven text changes.
    /// </summary>
    public enum AutoSuggestionBoxTextChangeReason
    {
        UserInput,
        ProgrammaticChange,
        SuggestionChosen
    }

    public sealed class AutoSuggestBoxTextChangedEventArgs : System.EventArgs
	{
        internal AutoSuggestBoxTextChangedEventArgs(AutoSuggestionBoxTextChangeReason reason) 
        {
            Reason = reason;
        }

        public bool CheckCurrent() { return true; }


        public AutoSuggestionBoxTextChangeReason Reason
        {
            get;
        }
	}
}
