// The default styles of this assembly's custom controls are in its theme dictionary, themes/generic.baml (Themes/Generic.xaml).
[assembly: System.Windows.ThemeInfo(System.Windows.ResourceDictionaryLocation.None, System.Windows.ResourceDictionaryLocation.SourceAssembly)]
