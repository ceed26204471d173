using System;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    /// <summary>
    /// A dialog DeviceService asks the app to show; the handler completes CompletionSource with
    /// true (accept), false (cancel) or null.
    /// </summary>
    internal class DialogRequestEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string AcceptText { get; set; }
        public string CancelText { get; set; }
        public TaskCompletionSource<bool?> CompletionSource { get; } = new TaskCompletionSource<bool?>();
    }
}
