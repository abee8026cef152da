/*
 * Finds a family symbol in a Revit document by name and, if it is absent, loads it from a family
 * file stored beside the executing assembly under a region folder and the Revit version number.
 * FindOrLoadFamilySymbol opens the transaction itself, while LoadFamilySymbol expects one to be
 * open already.
 */
using System;
using System.Linq;
using System.Reflection;
using System.IO;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.DB.Structure;

static class FamilyLoader
{
    public static FamilySymbol FindOrLoadFamilySymbol(Document doc, string symbol)
    {
        FamilySymbol output = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol))
                                                               .Cast<FamilySymbol>()
                                                               .FirstOrDefault(x => x.Name.Equals(symbol));
        // Names are matched with an exact, case-sensitive comparison. A transaction is started
        // only on a miss, and any exception during loading is swallowed, so the caller may receive
        // null.
        if (output == null)
            try
            {
                using (Transaction tr = new Transaction(doc))
                {
                    tr.Start("BGR_RDVR_CP_MCL Создание тега с направлением");
                    output = LoadFamilySymbol(doc, symbol, false);
                    tr.Commit();
                }
            }
            catch (Exception)
            { }

        return output;
    }

    public static FamilySymbol LoadFamilySymbol(Document doc, string symbol, bool updackFamilyb)
    {
        string region = "RDVR_ADSK_v5-0(Texts)";
        string path = string.Empty;
        string extension = "";

        // The path is built only when updackFamilyb is false, as <assembly
        // folder>\RDVR_ADSK_v5-0(Texts)\<Revit version number>\<symbol>.
        if (!updackFamilyb)
        {
            var assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var osPath = Path.Combine(assemblyPath, region);
            path = Path.Combine(osPath, doc.Application.VersionNumber);
            path = Path.Combine(path, symbol + extension);
        }
        doc.LoadFamilySymbol(path, symbol, new FamilyLoadOptions(), out FamilySymbol sectionSymbol);
        // An inactive symbol is activated and the document regenerated, so instances can be placed
        // from it right away.
        if (!sectionSymbol.IsActive)
        {
            sectionSymbol.Activate();
            doc.Regenerate();
        }

        return sectionSymbol;
    }
}
