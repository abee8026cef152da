/*
 * Loads a family type into a Revit document from an .rfa file stored beside the running assembly
 * and caches it in SessionState.ContourSymbol. EnsureFamilySymbol runs the load inside a
 * transaction only when no usable cached symbol exists. If the file load fails, LoadFamilySymbol
 * falls back to a matching symbol already in the document, then activates it. BuildFamilyPath
 * gives the same path without loading anything.
 */
using System;
using System.IO;
using Autodesk.Revit.DB;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

internal static class FamilyLoader
{
    public static void EnsureFamilySymbol(Document doc)
    {
        // A cached symbol that no longer refers to a live element reports IsValidObject false and
        // is loaded again.
        if (SessionState.ContourSymbol == null || !SessionState.ContourSymbol.IsValidObject)
        {
            try
            {
                // Loading changes the document, which Revit allows only inside an open
                // transaction. On any exception the transaction is disposed without a commit and
                // rolls back, and ContourSymbol keeps its old value.
                using (var t = new Transaction(doc))
                {
                    t.Start("LoadFamily");
                    SessionState.ContourSymbol = LoadFamilySymbol(doc, SessionState.PrimaryCaption);
                    t.Commit();
                }
            }
            catch (Exception)
            {
            }
        }
    }

    public static FamilySymbol LoadFamilySymbol(Document doc, string familyName)
    {
        var sFamilyFolder = "Families";
        var sFamilyExt = ".rfa";

        var sLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
        var sAssembly = Path.GetDirectoryName(sLocation);
        string sTargetPath = Path.Combine(sAssembly, sFamilyFolder);
        sTargetPath = Path.Combine(sTargetPath, doc.Application.VersionNumber);
        // The path has the form <assembly folder>\Families\<Revit version
        // number>\<familyName>.rfa, so each Revit release reads its own family file.
        sTargetPath = Path.Combine(sTargetPath, familyName + sFamilyExt);

        FamilySymbol fam;
        // fam can be null when the load fails and the document holds no such symbol, and IsActive
        // would then throw; EnsureFamilySymbol's catch absorbs that.
        if (!doc.LoadFamilySymbol(sTargetPath, familyName, new FamilyLoadOptions(), out fam) || fam == null)
        {
            foreach (FamilySymbol s in new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)))
            {
                // The fallback needs both the family and the type to be named familyName, and the
                // first match wins.
                if (s.FamilyName == familyName && s.Name == familyName)
                {
                    fam = s;
                    break;
                }
            }
        }
        if (!fam.IsActive)
        {
            fam.Activate();
        }

        // Regenerating after activation brings the document up to date before the symbol is
        // returned.
        doc.Regenerate();

        return fam;
    }

    public static string BuildFamilyPath(Document doc, string familyName)
    {
        var sFamilyFolder = "Families";
        var sFamilyExt = ".rfa";

        var sLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
        var sAssembly = Path.GetDirectoryName(sLocation);
        string sTargetPath = Path.Combine(sAssembly, sFamilyFolder);
        sTargetPath = Path.Combine(sTargetPath, doc.Application.VersionNumber);
        sTargetPath = Path.Combine(sTargetPath, familyName + sFamilyExt);
        return sTargetPath;
    }
}
