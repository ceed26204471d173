using System;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Asks for the personal access token of the LIFX account; saving keeps it only when the
    /// cloud accepts it.
    /// </summary>
    internal class LifxAuthenticationEditor : DefaultEditor
    {
        readonly LifxClient _client;

        public override string Title => "LIFX";

        LifxAuth Auth => (LifxAuth)EditObject;

        public LifxAuthenticationEditor(LifxClient client) : base(new LifxAuth { AccessToken = client.AccessToken })
        {
            _client = client;
        }

        /// <summary>
        /// LifxAuth carries no XML attributes, which the page takes for hidden: its entry is shown.
        /// </summary>
        public override bool IsVisible(string propertyName, bool visible) => true;

        public override async Task<bool> Save(CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(Auth.AccessToken))
                throw new Exception("Please enter your access token.");

            string previous = _client.AccessToken;
            _client.AccessToken = Auth.AccessToken.Trim();
            try
            {
                await _client.GetLights(cancellationToken);
            }
            catch
            {
                _client.AccessToken = previous;
                throw;
            }
            return true;
        }
    }
}
