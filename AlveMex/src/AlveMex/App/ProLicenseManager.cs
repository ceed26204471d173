/*
 * Shows the purchase message, then asks the app manager to buy the product. If the purchase
 * succeeds, it records it in app settings.
 */
using AlveMex.Settings;
using System;
using System.Threading.Tasks;

namespace AlveMex.App
{
    static class ProLicenseManager
    {
        private const string ProProductId = "YOUR_PRO_PRODUCT_ID";

        public static bool IsLicensed() => true;

        public static async Task PurchaseLicense(string message)
        {
            await App.Current.Manager.DisplayAlert(null, message, "Restore Purchase", "New Purchase");
            if (await App.Current.Manager.PurchaseLicense(ProProductId))
            {
                AppSettings.AlveMexProPurchased = ProPurchased.Yes;
            }
        }
    }
}
