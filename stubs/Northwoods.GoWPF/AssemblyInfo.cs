/*
 * XAML namespace mapping of the Northwoods GoXam stand-in: the GoXam schema URI names the diagram,
 * model, tool and layout namespaces, as the library's own assembly does.
 */
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.nwoods.com/GoXam", "Northwoods.GoXam")]
[assembly: XmlnsDefinition("http://schemas.nwoods.com/GoXam", "Northwoods.GoXam.Model")]
[assembly: XmlnsDefinition("http://schemas.nwoods.com/GoXam", "Northwoods.GoXam.Tool")]
[assembly: XmlnsDefinition("http://schemas.nwoods.com/GoXam", "Northwoods.GoXam.Layout")]
[assembly: XmlnsPrefix("http://schemas.nwoods.com/GoXam", "go")]
