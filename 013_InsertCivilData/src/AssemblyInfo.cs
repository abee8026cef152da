using System.Reflection;
using System.Runtime.InteropServices;


// Stellt allgemeine Informationen über eine Assembly bereit.
// Die folgenden Attribute ändern die Informationen, die mit einer Assembly verknüpft sind.
[assembly: AssemblyTitle("ArchIntelligence Revit Add-In")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Die folgende GUID bestimmt die ID der Typbibliothek, wenn dieses Projekt für COM verfügbar gemacht wird
[assembly: Guid("02e67aa5-89a1-4111-9972-9fd9e4ec1be4")]

// Versionsinformationen für eine Assembly bestehen aus den folgenden vier Werten:
//
// Hauptversion
// Nebenversion 
// Buildnummer
// Revision
//
[assembly: AssemblyVersion("15.2.0.0")]
[assembly: AssemblyFileVersion("15.2.0.0")]
