/*
 * Assembly attributes of the stand-in for Actipro's WPF docking: the XAML namespace URI that maps
 * to its CLR namespace.
 */
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/docking", "ActiproSoftware.Windows.Controls.Docking")]
[assembly: XmlnsPrefix("http://schemas.actiprosoftware.com/winfx/xaml/docking", "docking")]
