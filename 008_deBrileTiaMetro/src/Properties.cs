using System.Windows;

// Generic.xaml of this assembly holds the default template of AsyncLazyControl.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
