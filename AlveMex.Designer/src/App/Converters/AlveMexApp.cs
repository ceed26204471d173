/*
 * Starts the WPF designer application. Main shows a splash screen, creates the app, loads its XAML
 * startup window and resources through InitializeApplication, and then runs the message loop. On
 * startup a light runtime theme with a blue accent is applied. A file path from activation data,
 * or from the command-line arguments when there is none, is stored in the application Properties
 * for later code to read. A malformed argument shows an error box instead of ending startup.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace App.Converters
{
    public sealed class AlveMexApp : Application
    {
        /// <summary>
        /// Guards InitializeApplication so that StartupUri is set and LoadComponent runs only once
        /// per instance.
        /// </summary>
        bool isInitialized;

        protected override void OnStartup(StartupEventArgs e)
        {
            ControlzEx.Theming.ThemeManager.Current.ChangeTheme(Application.Current,
            ControlzEx.Theming.RuntimeThemeGenerator.Current.GenerateRuntimeTheme(ControlzEx.Theming.ThemeManager.BaseColorLight, Color.FromRgb(0, 114, 198), false));

            // The null-conditional chain gives null when any link is missing, and in that case the
            // command-line arguments in e.Args are used instead.
            var ad = AppDomain.CurrentDomain?.SetupInformation?.ActivationArguments?.ActivationData;
            if(ad != null && ad.Length > 0)
            {
                OpenFromArguments(ad);
            }
            else if(e.Args.Length > 0)
            {
                OpenFromArguments(e.Args);
            }

            base.OnStartup(e);
        }

        void OpenFromArguments(string[] args)
        {
            try
            {
                string uriStr = args[0];
                var uri = new Uri(uriStr);
                uriStr = uri.LocalPath;
                this.Properties[StringTable.qt(0x70C813AC)] = uriStr;
            }
            catch
            {
                MessageBox.Show(StringTable.qt(0x70C813B6), StringTable.qt(0x70C80BFD), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public void InitializeApplication()
        {
            if (isInitialized) return;
            isInitialized = true;
            StartupUri = new Uri(StringTable.qt(0x70C81045), UriKind.Relative);
            Uri resourceLocator = new Uri(StringTable.qt(0x70C8102F), UriKind.Relative);
            LoadComponent(this, resourceLocator);
        }

        [STAThread]
        public static void Main()
        {
            SplashScreen splashScreen = new SplashScreen(StringTable.qt(0x70C81019));
            // Passing true makes the splash screen close by itself once the application has
            // finished loading.
            splashScreen.Show(true);
            AlveMexApp app = new AlveMexApp();
            app.InitializeApplication();
            app.Run();
        }
    }
}
