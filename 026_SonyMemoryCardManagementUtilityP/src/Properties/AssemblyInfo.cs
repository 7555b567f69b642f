using System.Reflection;
using System.Windows;

[assembly: AssemblyTitle("SxSMmProUI")]
[assembly: AssemblyVersion("1.0.0.0")]
// Generic styles of the controls live in this assembly (Themes/Generic.xaml).
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
