using System.Windows;

// Generic.xaml of this assembly holds the default templates of InputLabel and InputLabelViewer.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
