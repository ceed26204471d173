/*
 * Shows a full-width accent-coloured button that starts the Pro license purchase when tapped, then
 * reloads the current project once the stored setting reports the purchase. Font size and height
 * go through ControlFactory to get device-pixel values.
 */
using Xamarin.Forms;
using AlveMex.App;
using AlveMex.Data;
using AlveMex.App.Pages;
using AlveMex.Settings;
using Xamarin.Forms.Extended;
using System;
using Newtonsoft.Json;

internal sealed class LicenseBannerView : Xamarin.Forms.ContentView
{
    public LicenseBannerView()
    {
        var license = new FlatButton
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            CornerRadius = 0,
            FontSize = ControlFactory.GetFontSizeInDevicePixels(15d),
            HeightRequest = ControlFactory.GetHeightInDevicePixels(45d),
            BackgroundColor = Xamarin.Forms.Extended.Theme.AccentColor,
            Text = "Click to purchase a \"AlveMex Pro\" license",
            TextColor = Color.White
        };
        license.Clicked += async (sender, e) =>
        {
            // Any exception from the purchase or the reload is caught and dropped here, so none
            // leaves the async event handler.
            try
            {
                await ProLicenseManager.PurchaseLicense("The HRP file you are using requires a \"AlveMex Pro\" license.  All features are fully functional without a license; however, unlicensed apps will display the banner at the bottom.  Once purchased, the banner will be removed.");
                // Finishing the purchase flow does not by itself mean it succeeded, so the reload
                // runs only if the stored setting now reads Yes.
                if (AlveMex.Settings.AppSettings.AlveMexProPurchased == ProPurchased.Yes)
                    await AppManagerBase.Current.ReloadCurrentProject(true);
            }
            catch
            {
            }
        };
        Content = license;
    }
}
