/*
 * Supplies the property editor for FTP upload settings, and serves as its own EditObject, so the
 * URL, username, password and TLS flag are stored in its dependency properties. The host queries
 * it by property name. Only the four FTP properties are shown, each with a fixed label, and the
 * password field uses an encrypted password box. Validation, saving and deletion all complete
 * immediately with success and change nothing, so whatever the host does with the entered values
 * happens outside this class.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace AlveMex.Data
{
    class FtpSettingsEditor : DependencyObject, IEditor
    {
        private AppViewModel _viewModel;

        /// <summary>
        /// None of these properties is registered with default metadata, so unset strings read as
        /// null and FtpTls reads as false.
        /// </summary>
        public static readonly DependencyProperty FtpUrlProperty = DependencyProperty.Register("FtpUrl", typeof(string), typeof(FtpSettingsEditor));
        public string FtpUrl
        {
            get { return (string)GetValue(FtpUrlProperty); }
            set { SetValue(FtpUrlProperty, value); }
        }

        public static readonly DependencyProperty FtpUsernameProperty = DependencyProperty.Register("FtpUsername", typeof(string), typeof(FtpSettingsEditor));
        public string FtpUsername
        {
            get { return (string)GetValue(FtpUsernameProperty); }
            set { SetValue(FtpUsernameProperty, value); }
        }

        public static readonly DependencyProperty FtpPasswordProperty = DependencyProperty.Register("FtpPassword", typeof(string), typeof(FtpSettingsEditor));
        public string FtpPassword
        {
            get { return (string)GetValue(FtpPasswordProperty); }
            set { SetValue(FtpPasswordProperty, value); }
        }

        public static readonly DependencyProperty FtpTlsProperty = DependencyProperty.Register("FtpTls", typeof(bool), typeof(FtpSettingsEditor));
        public bool FtpTls
        {
            get { return (bool)GetValue(FtpTlsProperty); }
            set { SetValue(FtpTlsProperty, value); }
        }

        /// <summary>
        /// Keeps the view model reference; no choice lists are built, so GetItemsSource returns
        /// null for every property.
        /// </summary>
        public FtpSettingsEditor(AppViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public string? GetDescription()
        {
            return null;
        }

        public Task RefreshChoiceData()
        {
            return Task.FromResult(0);
        }

        public CollectionForEditor? GetItemsSource(string propertyName)
        {
            return null;
        }

        public string[]? GetDependencies(string propertyName)
        {
            return null;
        }

        public Task<bool> Validate()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Unlike the advanced settings editor, this ignores the incoming visibility: exactly these
        /// four names are shown and every other property is hidden.
        /// </summary>
        public bool IsVisible(string propertyName, bool visible)
        {
            if (propertyName == "FtpUrl" || propertyName == "FtpUsername" || propertyName == "FtpPassword" || propertyName == "FtpTls")
                return true;
            return false;
        }

        public object? GetGroupValue(string propertyName)
        {
            return null;
        }

        public string? GetGroupOwner()
        {
            return null;
        }

        public bool PopulateChoicesOnLoad()
        {
            return true;
        }

        /// <summary>
        /// The URL label tells the user to include the filename in the URL itself. Names outside
        /// the four keep the default label.
        /// </summary>
        public string GetLabel(string propertyName, string defaultLabel)
        {
            switch (propertyName)
            {
                case "FtpUrl":
                    return "URL (Filename included)";
                case "FtpUsername":
                    return "Username";
                case "FtpPassword":
                    return "Password";
                case "FtpTls":
                    return "Explicit AUTH TLS";
            }

            return defaultLabel;
        }

        public void Dispose()
        {

        }

        public object EditObject => this;

        public string Title => "FTP Settings";

        public bool AlertIfChangesOnBack => false;

        public bool AutoSave => false;

        public ListViewParameters GetListViewParameters(string propertyName)
        {
            return null;
        }

        public bool ValidateName(string name)
        {
            return true;
        }

        /// <summary>
        /// Only FtpPassword is switched to EncryptedPasswordBox, whereas the advanced settings
        /// password uses a plain PasswordBox; every other property keeps the caller's default
        /// editor.
        /// </summary>
        public EditorType GetEditorType(string propertyName, EditorType defaultEditorType)
        {
            if (propertyName == "FtpPassword")
                return EditorType.EncryptedPasswordBox;
            return defaultEditorType;
        }

        public Task Delete(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        public Task PrepareSave(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Returns true without persisting; the values stay in this object's dependency properties.
        /// </summary>
        public Task<bool> Save(CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        public void OnAppearing()
        {
            
        }

        public void OnClose(EditorResult result)
        {
            
        }

        public void OnPresented(IEditorPresenter presenter)
        {
            
        }
    }
}
