namespace AlveMex.Communication
{
    /// <summary>
    /// The signed identity the cloud authenticator returns; both parts travel as the MMSAuth and
    /// MMSAuthSig headers of relayed requests.
    /// </summary>
    internal class VeraIdentity
    {
        public string MMSAuth { get; }
        public string MMSAuthSig { get; }

        public VeraIdentity(string mmsAuth, string mmsAuthSig)
        {
            MMSAuth = mmsAuth;
            MMSAuthSig = mmsAuthSig;
        }
    }
}
