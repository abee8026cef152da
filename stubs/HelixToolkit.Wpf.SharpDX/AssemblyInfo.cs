// HelixToolkit.Wpf.SharpDX stand-in: the XAML namespace under which the windows name its viewport (xmlns:hx).
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://helix-toolkit.org/wpf/SharpDX", "HelixToolkit.Wpf.SharpDX")]
