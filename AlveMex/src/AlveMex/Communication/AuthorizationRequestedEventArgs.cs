using System;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    /// <summary>
    /// Raised through DeviceService.OnAuthorizationRequested when a source needs the user to sign
    /// in with OAuth: the handler opens OAuthUri, waits for RedirectUri, passes the code to
    /// OAuthCodeHandler and completes Result with true on success or false when the user cancels.
    /// </summary>
    internal class AuthorizationRequestedEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string DeviceDescription { get; set; }
        public string OAuthUri { get; set; }
        public string RedirectUri { get; set; }
        public bool UseEmbeddedBrowser { get; set; } = true;
        public bool DeleteCookies { get; set; }
        public Func<string, CancellationToken, Task> OAuthCodeHandler { get; set; }
        public TaskCompletionSource<bool> Result { get; } = new TaskCompletionSource<bool>();
    }

    /// <summary>
    /// Sign-in with a user name and password instead of OAuth; the handler passes both to
    /// UsernameCodeHandler.
    /// </summary>
    internal class UsernameAndPasswordRequestedEventArgs : AuthorizationRequestedEventArgs
    {
        public Func<string, string, CancellationToken, Task> UsernameCodeHandler { get; set; }
    }
}
