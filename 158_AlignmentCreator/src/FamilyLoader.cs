/*
 * Returns the family type whose name matches a given string, loading it from an .rfa file when the
 * document has none. The file path is built from the executing assembly's folder, a fixed
 * subfolder, a folder named after the running application's version number, and the type name plus
 * .rfa. A newly loaded type is activated and the document regenerated before it is returned, and
 * any exception during loading leaves the result null.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;

internal static class FamilyLoader
{
    public static FamilySymbol LoadOrCreateSymbol(Document doc, string fType)
    {
        // Matching is by exact, case-sensitive type name across every family, so the first type
        // with that name wins whichever family it belongs to.
        FamilySymbol symbol = new FilteredElementCollector(doc)
            .OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
        .FirstOrDefault(i => i.Name.Equals(fType));

        if (symbol == null)
        {
            try
            {
                using (Transaction t = new Transaction(doc))
                {
                    t.Start("Reload family symbol");
                    // Loading changes the document, so it runs inside this transaction; direct
                    // callers of LoadFamilySymbol must supply an open one themselves.
                    symbol = LoadFamilySymbol(doc, fType);
                    t.Commit();
                }
            }
            catch (Exception) { }
        }

        return symbol;
    }

    public static FamilySymbol LoadFamilySymbol(Document doc, string fType)
    {
        string path;
        FamilySymbol symbol;
        var familyRelativePath = "CivilConnectorRevitAddon\\BranchPointType\\";
        var appAssem = Assembly.GetExecutingAssembly();
        string thisAssemblyLocation = Path.GetDirectoryName(
                               appAssem.Location);
        string fPath = Path.Combine(thisAssemblyLocation, familyRelativePath);
        path = Path.Combine(fPath, doc.Application.VersionNumber);
        path = Path.Combine(path, fType + ".rfa");
        doc.LoadFamilySymbol(path, fType, new MyFamilyLoadOption(), out symbol);
        if (!symbol.IsActive)
        {
            symbol.Activate();
            doc.Regenerate();
        }
        return symbol;
    }
}
