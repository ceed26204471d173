#pragma warning disable 1591

namespace AlveMex.Designer.UserControls {
    using AlveMex.Data;
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    using System.Windows.Navigation;
    using System.Windows.Shapes;
    
    
    /// <summary>
    /// BackstagePublishControl
    /// </summary>
    public class BackstagePublishControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        private bool _contentLoaded;

        private AppViewModel ViewModel {
            get {
                return ((AppViewModel)(this.DataContext));
            }
        }

        /// <summary>
        /// BackstagePublishControl
        /// </summary>
        public BackstagePublishControl() {
            this.InitializeComponent();
        }

        private void HandleQuickPublishClickEvent(object sender, RoutedEventArgs e)
        {
            ViewModel.QuickPublish();
        }

        private void HandlePublishToFtpServerClickEvent(object sender, RoutedEventArgs e)
        {
            var ftpEditor = new FtpSettingsEditor(ViewModel);
            ftpEditor.FtpUrl = ViewModel.Project.FtpUrl;
            ftpEditor.FtpUsername = ViewModel.Project.FtpUsername;
            ftpEditor.FtpPassword = ViewModel.Project.FtpPassword;
            ftpEditor.FtpTls = ViewModel.Project.FtpTls;

            var dialog = new global::EditorDialog(ftpEditor);
            dialog.Title = "FTP Settings";
            dialog.Owner = Application.Current.MainWindow;

            var result = dialog.ShowEditor(new string[0]);

            if (result == true)
            {
                ViewModel.Project.PublishSettings.Location = string.IsNullOrEmpty(ftpEditor.FtpUrl) ? PublishLocation.WindowsApp : PublishLocation.Ftp;

                ViewModel.Project.FtpUrl = ftpEditor.FtpUrl;
                ViewModel.Project.FtpUsername = ftpEditor.FtpUsername;
                ViewModel.Project.FtpPassword = ftpEditor.FtpPassword;
                ViewModel.Project.FtpTls = ftpEditor.FtpTls;

                ViewModel.UpdateQuickPublishStatus();
                ViewModel.QuickPublish();
            }
        }

        private void HandlePublishToPortableDeviceClickEvent(object sender, RoutedEventArgs e)
        {
            var picker = new PortableDevices.PortableDeviceFolderPicker();
            picker.Owner = Application.Current.MainWindow;

            var result = picker.ShowDialog();

            if (result == true)
            {
                ViewModel.Project.PublishSettings.Location = PublishLocation.Wpd;
                ViewModel.Project.PublishSettings.WpdDeviceID = picker.DeviceID;
                ViewModel.Project.PublishSettings.WpdDeviceName = picker.DeviceName;
                ViewModel.Project.PublishSettings.WpdPath = picker.Path;

                ViewModel.UpdateQuickPublishStatus();
                ViewModel.QuickPublish();
            }
        }
        
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e) {
            ViewModel.Project.PublishSettings.Location = PublishLocation.Undefined;
            ViewModel.Project.PublishSettings.WpdDeviceID = null;
            ViewModel.Project.PublishSettings.WpdDeviceName = null;
            ViewModel.Project.PublishSettings.WpdPath = null;

            ViewModel.UpdateQuickPublishStatus();
            ViewModel.QuickPublish();
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e) {
            var startInfo = new ProcessStartInfo();
            startInfo.FileName = e.Uri.ToString();
            startInfo.UseShellExecute = true;

            Process.Start(startInfo);
        }

        private void HandleHelpButtonClick(object sender, RoutedEventArgs e)
        {
            Services.HelpService.ShowHowToPublish();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "6.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/AlveMex.Designer;component/usercontrols/backstagepublishcontrol.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\HomeRemote.Designer\UserControls\BackstagePublishControl.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "6.0.0.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "6.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 28 "..\..\..\..\..\HomeRemote.Designer\UserControls\BackstagePublishControl.xaml"
            ((System.Windows.Controls.Primitives.ButtonBase)(target)).Click += new System.Windows.RoutedEventHandler(this.HandleQuickPublishClickEvent);
            
            #line default
            #line hidden
            return;
            case 2:
            
            #line 33 "..\..\..\..\..\HomeRemote.Designer\UserControls\BackstagePublishControl.xaml"
            ((System.Windows.Controls.Primitives.ButtonBase)(target)).Click += new System.Windows.RoutedEventHandler(this.HandlePublishToFtpServerClickEvent);
            
            #line default
            #line hidden
            return;
            case 3:
            
            #line 39 "..\..\..\..\..\HomeRemote.Designer\UserControls\BackstagePublishControl.xaml"
            ((System.Windows.Controls.Primitives.ButtonBase)(target)).Click += new System.Windows.RoutedEventHandler(this.HandlePublishToPortableDeviceClickEvent);
            
            #line default
            #line hidden
            return;
            case 4:
            
            #line 66 "..\..\..\..\..\HomeRemote.Designer\UserControls\BackstagePublishControl.xaml"
            ((System.Windows.Documents.Hyperlink)(target)).RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler(this.Hyperlink_RequestNavigate);
            
            #line default
            #line hidden
            return;
            case 5:
            
            #line 72 "..\..\..\..\..\HomeRemote.Designer\UserControls\BackstagePublishControl.xaml"
            ((System.Windows.Documents.Hyperlink)(target)).RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler(this.Hyperlink_RequestNavigate);
            
            #line default
            #line hidden
            return;
            case 6:
            
            #line 120 "..\..\..\..\..\HomeRemote.Designer\UserControls\BackstagePublishControl.xaml"
            ((System.Windows.Controls.Primitives.ButtonBase)(target)).Click += new System.Windows.RoutedEventHandler(this.Button_Click);
            
            #line default
            #line hidden
            return;
            case 7:
            
            #line 125 "..\..\..\..\..\HomeRemote.Designer\UserControls\BackstagePublishControl.xaml"
            ((System.Windows.Controls.Primitives.ButtonBase)(target)).Click += new System.Windows.RoutedEventHandler(this.HandleHelpButtonClick);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
