namespace AlveMex.Communication
{
    /// <summary>
    /// Authorization by an editor the source supplies (for example an access token to enter):
    /// the handler shows Editor and sets Result once it was saved or closed.
    /// </summary>
    internal class EditDeviceRequestedEventArgs : AuthorizationRequestedEventArgs
    {
        public BaseDeviceSource Source { get; set; }
        public AlveMex.Data.IEditor Editor { get; set; }
    }
}
