using System;

namespace AlveMex.Communication
{
    /// <summary>
    /// The "e" a variable's ValueChanged script sees: the text before and after the change.
    /// </summary>
    public class AppValueChangedEventArgs : EventArgs
    {
        public string OldValue { get; }
        public string NewValue { get; }

        public AppValueChangedEventArgs(string oldValue, string newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
}
