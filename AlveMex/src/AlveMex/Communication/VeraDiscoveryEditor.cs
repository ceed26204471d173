using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Asks for the account of the controllers; saving looks the account's controllers up through
    /// the cloud locator, and fails while none is found.
    /// </summary>
    internal class VeraDiscoveryEditor : DefaultEditor
    {
        AlveMex.Data.VeraController Account => (AlveMex.Data.VeraController)EditObject;

        public override string Title => "Vera";

        public string Username => Account.UserName;

        public string Password => Account.Password;

        public bool EnableCloudAccess => Account.EnableCloudAccess;

        public IEnumerable<VeraControllerInfo> Controllers { get; private set; } = new VeraControllerInfo[0];

        public VeraDiscoveryEditor() : base(new AlveMex.Data.VeraController { EnableCloudAccess = true })
        {
        }

        public override bool IsVisible(string propertyName, bool visible)
        {
            switch (propertyName)
            {
                case nameof(AlveMex.Data.VeraController.UserName):
                case nameof(AlveMex.Data.VeraController.Password):
                case nameof(AlveMex.Data.VeraController.EnableCloudAccess):
                    return true;
            }
            return false;
        }

        public override async Task<bool> Save(CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(Username))
                throw new Exception("Please enter your user name.");

            var discoveryService = (VeraDiscoveryService)DiscoveryServices.Get(typeof(AlveMex.Data.VeraController));
            Controllers = (await discoveryService.FindNewControllers(Username, Password, cancellationToken)).ToArray();
            if (!Controllers.Any())
                throw new Exception("No controller was found for this account.");
            return true;
        }
    }
}
