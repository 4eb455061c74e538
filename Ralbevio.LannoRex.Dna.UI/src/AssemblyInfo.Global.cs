using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Markup;

[assembly: AssemblyTitle("Lannorex DNA Server")]
[assembly: AssemblyDescription("Lannorex DNA Server")]
[assembly: AssemblyProduct("Lannorex DNA Server")]
[assembly: AssemblyCopyright("Copyright © RALBEVIO Systems Inc. 2007")]
[assembly: AssemblyCompany("RALBEVIO Systems Inc.")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: ComVisible(false)]
[assembly: CLSCompliant(true)]

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.

[assembly: Guid("c136c683-4f84-4004-9622-2ac556e4f1ad")]

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision

[assembly: AssemblyVersion("3.0.2.13")]

[assembly: ThemeInfo(ResourceDictionaryLocation.SourceAssembly, ResourceDictionaryLocation.SourceAssembly)]
[assembly: XmlnsPrefix("http://ralbevio.com/lannorex", "ralbevio")]
[assembly: XmlnsDefinition("http://ralbevio.com/lannorex", "Ralbevio.LannoRex.Dna.UI")]
