#pragma warning disable 1591

namespace AlveMex.Designer.UserControls {
    using AlveMex.Data;
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    
    
    /// <summary>
    /// BackstageInfoTabItem
    /// </summary>
    public class BackstageInfoTabItem : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 27 "..\..\..\..\..\HomeRemote.Designer\UserControls\BackstageInfoTabItem.xaml"
        internal System.Windows.Controls.Canvas column0Container;
        
        #line default
        #line hidden
        
        
        #line 32 "..\..\..\..\..\HomeRemote.Designer\UserControls\BackstageInfoTabItem.xaml"
        internal System.Windows.Controls.StackPanel column0StackPanel;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;

        private AppViewModel ViewModel {
            get {
                return ((AppViewModel)(this.DataContext));
            }
        }

        /// <summary>
        /// BackstageInfoTabItem
        /// </summary>
        public BackstageInfoTabItem() {
            this.InitializeComponent();
        }
        
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (this.ViewModel.QuickPublishEnable)
            {
                ViewModel.QuickPublish();
            }
            else
            {
                var mainWindow = (MainWindow)Application.Current.MainWindow;
                mainWindow.OpenPublishTab();
            }
        }

        private void HandleExportFilesClick(object sender, RoutedEventArgs e)
        {
            var dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.Description = "Choose a folder where you want to export the project's images.";
            dlg.ShowNewFolderButton = true;

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                MessageBox.Show("Exporting Images");
            }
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
            System.Uri resourceLocater = new System.Uri("/AlveMex.Designer;component/usercontrols/backstageinfotabitem.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\HomeRemote.Designer\UserControls\BackstageInfoTabItem.xaml"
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
            this.column0Container = ((System.Windows.Controls.Canvas)(target));
            return;
            case 2:
            this.column0StackPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 3:
            
            #line 38 "..\..\..\..\..\HomeRemote.Designer\UserControls\BackstageInfoTabItem.xaml"
            ((System.Windows.Controls.Primitives.ButtonBase)(target)).Click += new System.Windows.RoutedEventHandler(this.Button_Click);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
