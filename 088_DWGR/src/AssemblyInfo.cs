using System.Reflection;

[assembly: System.Reflection.AssemblyCompanyAttribute("Example Software S.A.S")]
[assembly: System.Reflection.AssemblyConfigurationAttribute("")]
[assembly: System.Reflection.AssemblyCopyrightAttribute("Copyright ©  2024")]
[assembly: System.Reflection.AssemblyDescriptionAttribute("No aplica")]
[assembly: System.Reflection.AssemblyFileVersionAttribute("15.2.0.0")]
[assembly: System.Reflection.AssemblyProductAttribute("Revit Plugin E5")]
[assembly: System.Reflection.AssemblyTitleAttribute("Revit Plugin E5")]
[assembly: System.Reflection.AssemblyTrademarkAttribute("")]
[assembly: System.Reflection.AssemblyVersionAttribute("15.2.0.0")]
