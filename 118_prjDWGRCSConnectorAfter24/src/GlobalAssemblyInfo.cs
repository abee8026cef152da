using System.Reflection;
using System.Runtime.InteropServices;

// Information om sammansättningen avgörs av följande uppsättning attribut.
// Ändra dessa attributvärden för att ändra informationen som är associerad
// med sammansättningen.

// Läs igenom alla värden på sammansättningsattribut
[assembly: AssemblyTitle("")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Autodesk")]
[assembly: AssemblyProduct("")]
[assembly: AssemblyCopyright("© Autodesk.  All rights reserved.  Autodesk, Revit, and ADN are registered trademarks or trademarks of Autodesk, Inc., and/or its subsidiaries and/or affiliates in the USA and/or other countries.  DWG and AutoCAD are registered trademarks or trademarks of Autodesk, Inc., and/or its subsidiaries and/or affiliates in the USA and/or other countries.")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Genom att ange värdet false under ComVisible ska typerna i denna sammansättning
// att vara osynliga för COM-komponenter.  Om du behöver använda en typ i sammansättningen från
// COM ska du ange dess klassgränssnitt till true för den typen.
[assembly: ComVisible(false)]

// Följande GUID avser ID för typlibrary om det här projektet visas eftersom COM
[assembly: Guid("a7268d88-01c7-4f3c-8fa6-c2bf2d9f4cd4")]

// Information om versionen för en sammansättning består av följande fyra värden:
//
//      Huvudversion
//      Underversion
//      Byggnr
//      Revision

[assembly: AssemblyVersion("11.5")]
[assembly: AssemblyFileVersion("11.5")]
