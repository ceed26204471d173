/*
 * Themes the application and stores a file named on the command line before startup continues. The
 * first argument is turned into a local path through Uri and placed in Application.Properties
 * under StartupFileName, where other code can read it. If parsing fails, an error box is shown and
 * the key is left unset.
 */
using ControlzEx.Theming;
using System;
using System.Windows;

namespace AlveMex.Designer
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Key into Application.Properties, not a file name itself.
        /// </summary>
        public const string StartupFileName = "StartupFileName";

        protected override void OnStartup(StartupEventArgs e)
        {
            // The theme is changed before base.OnStartup so that windows created during startup
            // already use it.
            ThemeManager.Current.ChangeTheme(App.Current, RuntimeThemeGenerator.Current.GenerateRuntimeTheme(ThemeManager.BaseColorLight, System.Windows.Media.Color.FromRgb(0, 114, 198), false));

            if (e.Args.Length > 0)
            {
                LoadArguments(e.Args);
            }
            base.OnStartup(e);

        }

        private void LoadArguments(string[] args)
        {
            try
            {
                // Only the first argument is read; any further arguments are ignored.
                var fileName = args[0];
                // Accepts an absolute path or a file URI. A relative path throws
                // UriFormatException, which lands in the catch below.
                var uri = new Uri(fileName);
                fileName = uri.LocalPath;
                Properties[StartupFileName] = fileName;

            }
            catch
            {
                MessageBox.Show("Failed to parse file name.  Please try copying the file to a new location.", "AlveMex Designer", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
