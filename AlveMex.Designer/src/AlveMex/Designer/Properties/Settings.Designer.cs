namespace AlveMex.Designer.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.5.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        public Settings() {
        }
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("s")]
        public string MainWindowPlacement {
            get {
                return ((string)(this["MainWindowPlacement"]));
            }
            set {
                this["MainWindowPlacement"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AlwaysSaveWhenPublishing {
            get {
                return ((bool)(this["AlwaysSaveWhenPublishing"]));
            }
            set {
                this["AlwaysSaveWhenPublishing"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.Specialized.StringCollection MRUList {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["MRUList"]));
            }
            set {
                this["MRUList"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DeviceSettings {
            get {
                return ((string)(this["DeviceSettings"]));
            }
            set {
                this["DeviceSettings"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ProPurchased {
            get {
                return ((bool)(this["ProPurchased"]));
            }
            set {
                this["ProPurchased"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"<?xml version=""1.0"" encoding=""utf-8""?>
<LayoutRoot>
  <RootPanel Orientation=""Horizontal"">
    <LayoutAnchorablePane Id=""fc6926b7-667b-4d44-9eb0-5efe28ce0015"" DockWidth=""322"">
      <LayoutAnchorable CanHide=""False"" AutoHideWidth=""322"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Explorer"" IsSelected=""True"" ContentId=""explorer"" CanClose=""False"" LastActivationTimeStamp=""10/16/2018 19:43:09"" />
    </LayoutAnchorablePane>
    <LayoutDocumentPane ShowHeader=""False"" DockWidth=""0.973913043478261*"">
      <LayoutDocument IsSelected=""True"" IsLastFocusedDocument=""True"" ContentId=""mainDocument"" CanClose=""False"" CanFloat=""False"" LastActivationTimeStamp=""10/16/2018 19:41:43"" />
    </LayoutDocumentPane>
    <LayoutAnchorablePane DockWidth=""361"">
      <LayoutAnchorable CanHide=""False"" AutoHideWidth=""361"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Outline"" IsSelected=""True"" ContentId=""outline"" CanClose=""False"" LastActivationTimeStamp=""10/16/2018 19:43:18"" />
    </LayoutAnchorablePane>
    <LayoutAnchorablePane DockWidth=""361"">
      <LayoutAnchorable CanHide=""False"" AutoHideWidth=""361"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Properties"" IsSelected=""True"" ContentId=""properties"" CanClose=""False"" LastActivationTimeStamp=""10/16/2018 19:43:03"" />
    </LayoutAnchorablePane>
  </RootPanel>
  <TopSide />
  <RightSide />
  <LeftSide />
  <BottomSide>
    <LayoutAnchorGroup>
      <LayoutAnchorable AutoHideHeight=""200"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Log"" ContentId=""log"" />
    </LayoutAnchorGroup>
  </BottomSide>
  <FloatingWindows />
  <Hidden />
</LayoutRoot>")]
        public string DefaultDockingLayout {
            get {
                return ((string)(this["DefaultDockingLayout"]));
            }
            set {
                this["DefaultDockingLayout"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"<?xml version=""1.0"" encoding=""utf-8""?>
<LayoutRoot>
  <RootPanel Orientation=""Horizontal"">
    <LayoutAnchorablePane Id=""fc6926b7-667b-4d44-9eb0-5efe28ce0015"" DockWidth=""322"">
      <LayoutAnchorable CanHide=""False"" AutoHideWidth=""322"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Explorer"" IsSelected=""True"" ContentId=""explorer"" CanClose=""False"" LastActivationTimeStamp=""10/16/2018 19:43:09"" />
    </LayoutAnchorablePane>
    <LayoutDocumentPane ShowHeader=""False"" DockWidth=""0.973913043478261*"">
      <LayoutDocument IsSelected=""True"" IsLastFocusedDocument=""True"" ContentId=""mainDocument"" CanClose=""False"" CanFloat=""False"" LastActivationTimeStamp=""10/16/2018 19:41:43"" />
    </LayoutDocumentPane>
    <LayoutAnchorablePane DockWidth=""361"">
      <LayoutAnchorable CanHide=""False"" AutoHideWidth=""361"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Outline"" IsSelected=""True"" ContentId=""outline"" CanClose=""False"" LastActivationTimeStamp=""10/16/2018 19:43:18"" />
    </LayoutAnchorablePane>
    <LayoutAnchorablePane DockWidth=""361"">
      <LayoutAnchorable CanHide=""False"" AutoHideWidth=""361"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Properties"" IsSelected=""True"" ContentId=""properties"" CanClose=""False"" LastActivationTimeStamp=""10/16/2018 19:43:03"" />
    </LayoutAnchorablePane>
  </RootPanel>
  <TopSide />
  <RightSide />
  <LeftSide />
  <BottomSide>
    <LayoutAnchorGroup>
      <LayoutAnchorable AutoHideHeight=""200"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Log"" ContentId=""log"" />
    </LayoutAnchorGroup>
  </BottomSide>
  <FloatingWindows />
  <Hidden />
</LayoutRoot>")]
        public string DockingLayout {
            get {
                return ((string)(this["DockingLayout"]));
            }
            set {
                this["DockingLayout"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int Scale {
            get {
                return ((int)(this["Scale"]));
            }
            set {
                this["Scale"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UPnP_Locations {
            get {
                return ((string)(this["UPnP_Locations"]));
            }
            set {
                this["UPnP_Locations"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BackgroundImage {
            get {
                return ((string)(this["BackgroundImage"]));
            }
            set {
                this["BackgroundImage"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Theme {
            get {
                return ((string)(this["Theme"]));
            }
            set {
                this["Theme"] = value;
            }
        }
    }
}
