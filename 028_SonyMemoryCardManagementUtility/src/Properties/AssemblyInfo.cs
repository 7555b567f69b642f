using System.Reflection;
using System.Windows;

[assembly: AssemblyTitle("SxSMemoryMediaUtility")]
[assembly: AssemblyProduct("SxSMemoryMediaUtility")]
[assembly: AssemblyCopyright("Copyright (C)")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
