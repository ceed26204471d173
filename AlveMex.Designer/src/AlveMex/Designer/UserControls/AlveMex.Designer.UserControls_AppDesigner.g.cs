#pragma warning disable 1591

namespace AlveMex.Designer.UserControls {
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    
    
    /// <summary>
    /// AppDesigner
    /// </summary>
    public class AppDesigner : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 17 "..\..\..\..\..\HomeRemote.Designer\UserControls\AppDesigner.xaml"
        internal AlveMex.Designer.UserControls.AppDesigner DesignerUserControl;
        
        #line default
        #line hidden
        
        
        #line 18 "..\..\..\..\..\HomeRemote.Designer\UserControls\AppDesigner.xaml"
        internal AlveMex.Forms.Platform.WPF.MobileDeviceControl DeviceDisplay2;
        
        #line default
        #line hidden
        
        
        #line 21 "..\..\..\..\..\HomeRemote.Designer\UserControls\AppDesigner.xaml"
        internal Xamarin.Forms.Platform.WPF.AppBar AppBar;
        
        #line default
        #line hidden
        
        
        #line 23 "..\..\..\..\..\HomeRemote.Designer\UserControls\AppDesigner.xaml"
        internal AlveMex.Forms.Platform.WPF.TopTabControl TopTabBar;
        
        #line default
        #line hidden
        
        
        #line 25 "..\..\..\..\..\HomeRemote.Designer\UserControls\AppDesigner.xaml"
        internal System.Windows.Controls.Border GroupContentBorder;
        
        #line default
        #line hidden
        
        
        #line 30 "..\..\..\..\..\HomeRemote.Designer\UserControls\AppDesigner.xaml"
        internal AlveMex.Forms.Platform.WPF.BottomTabControl BottomTabs;
        
        #line default
        #line hidden
        
        
        #line 32 "..\..\..\..\..\HomeRemote.Designer\UserControls\AppDesigner.xaml"
        internal Xamarin.Forms.Platform.WPF.NavigationView NavigationView;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;

        /// <summary>
        /// AppContainer
        /// </summary>
        public System.Windows.Controls.Control AppContainer {
            get {
                return this.DeviceDisplay2;
            }
        }

        /// <summary>
        /// AppDesigner
        /// </summary>
        public AppDesigner() {
            this.InitializeComponent();
        }

        private void NavigationView_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            this.AppBar.IsMasterPresented = false;
        }

        private void AppBar_PrimaryCommandClicked(object sender, object e) {
            var designItems = XamlDesignService.GetDesignSurface()?.DesignContext?.RootItem?.AllSetProperties.Where(x => x.Name == "PrimaryCommands").FirstOrDefault();

            if (designItems != null)
            {
                foreach (var designItem in designItems.CollectionElements)
                {
                    if (designItem.Component == e)
                    {
                        XamlDesignService.SelectDesignItem(designItem);
                        AppViewModel.Current.SetXamlIsFocused(true);
                    }
                }
            }
        }

        private void AppBar_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            this.HandleMouseDown();
        }

        private void TopTabBar_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            this.HandleMouseDown();
        }

        private void GroupContentBorder_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            this.HandleMouseDown();
        }

        private void NavigationView_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            Keyboard.ClearFocus();

            AppViewModel.Current.SelectNavigationPage();
        }

        private void HandleMouseDown() {
            Keyboard.ClearFocus();

            AppViewModel.Current.SelectRootPageObject();
            AppViewModel.Current.CloseNavigationPane();
        }

        private void AppBar_MenuButtonClick(object sender, System.EventArgs e) {
            Keyboard.ClearFocus();

            AppViewModel.Current.SelectNavigationPage();
        }

        private void NavigationView_CloseButtonClicked(object sender, System.EventArgs e) {
            this.AppBar.IsMasterPresented = false;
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
            System.Uri resourceLocater = new System.Uri("/AlveMex.Designer;component/usercontrols/appdesigner.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\HomeRemote.Designer\UserControls\AppDesigner.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "6.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.DesignerUserControl = ((AlveMex.Designer.UserControls.AppDesigner)(target));
            return;
            case 2:
            this.DeviceDisplay2 = ((AlveMex.Forms.Platform.WPF.MobileDeviceControl)(target));
            return;
            case 3:
            this.AppBar = ((Xamarin.Forms.Platform.WPF.AppBar)(target));
            
            #line 23 "..\..\..\..\..\HomeRemote.Designer\UserControls\AppDesigner.xaml"
            this.AppBar.MenuButtonClick += new System.EventHandler(this.AppBar_MenuButtonClick);
            
            #line default
            #line hidden
            
            #line 25 "..\..\..\..\..\HomeRemote.Designer\UserControls\AppDesigner.xaml"
            this.AppBar.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.AppBar_MouseDown);
            
            #line default
            #line hidden
            
            #line 27 "..\..\..\..\..\HomeRemote.Designer\UserControls\AppDesigner.xaml"
            this.AppBar.PrimaryCommandClicked += new System.EventHandler<object>(this.AppBar_PrimaryCommandClicked);
            
            #line default
            #line hidden
            return;
            case 4:
            this.TopTabBar = ((AlveMex.Forms.Platform.WPF.TopTabControl)(target));
            
            #line 31 "..\..\..\..\..\HomeRemote.Designer\UserControls\AppDesigner.xaml"
            this.TopTabBar.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.TopTabBar_MouseDown);
            
            #line default
            #line hidden
            return;
            case 5:
            this.GroupContentBorder = ((System.Windows.Controls.Border)(target));
            
            #line 32 "..\..\..\..\..\HomeRemote.Designer\UserControls\AppDesigner.xaml"
            this.GroupContentBorder.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.GroupContentBorder_MouseDown);
            
            #line default
            #line hidden
            return;
            case 6:
            this.BottomTabs = ((AlveMex.Forms.Platform.WPF.BottomTabControl)(target));
            return;
            case 7:
            this.NavigationView = ((Xamarin.Forms.Platform.WPF.NavigationView)(target));
            
            #line 38 "..\..\..\..\..\HomeRemote.Designer\UserControls\AppDesigner.xaml"
            this.NavigationView.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.NavigationView_MouseDown);
            
            #line default
            #line hidden
            
            #line 39 "..\..\..\..\..\HomeRemote.Designer\UserControls\AppDesigner.xaml"
            this.NavigationView.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(this.NavigationView_MouseDoubleClick);
            
            #line default
            #line hidden
            
            #line 40 "..\..\..\..\..\HomeRemote.Designer\UserControls\AppDesigner.xaml"
            this.NavigationView.CloseButtonClicked += new System.EventHandler(this.NavigationView_CloseButtonClicked);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
