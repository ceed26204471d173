using Xamarin.Forms;
using AlveMex.App;
using AlveMex.Data;
using AlveMex.Forms.Core;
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
            FontSize = LayoutHelpers.ScaleFontSize(15d),
            HeightRequest = LayoutHelpers.DpToPixels(45d),
            BackgroundColor = Xamarin.Forms.Extended.Theme.AccentColor,
            Text = "Click to purchase a \"AlveMex Pro\" license",
            TextColor = Color.White
        };
        // async void handler: an escaping exception would surface on the UI context, so all
        // failures are swallowed.
        license.Clicked += async (sender, e) =>
        {
            try
            {
                await MessageDialogs.DisplayError("The HRP file you are using requires a \"AlveMex Pro\" license.  All features are fully functional without a license; however, unlicensed apps will display the banner at the bottom.  Once purchased, the banner will be removed.");
                // Checked only after the dialog closes, so a purchase made meanwhile triggers the
                // reload.
                if (LicenseService.GetLicenseState() == LicenseState.Licensed)
                    await AppManagerBase.Current.ReloadCurrentProject(true);
            }
            catch
            {
            }
        };
        Content = license;
    }
}
