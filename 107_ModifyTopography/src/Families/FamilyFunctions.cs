/*
 * Makes sure that three family types the tool needs are present in the active document, and stores
 * them in PluginSettings fields. For each type name, it first looks for an existing FamilySymbol
 * with that exact name. Only when none is found does it open a transaction and call
 * LoadingFamilySymbol. That method picks an .rfa file from a Families folder beside the executing
 * assembly, searching version folders downward from the running Revit version. FamilyLoadOptions
 * is handed to the load call and settles every name conflict by overwriting.
 * GlobalSettings.Document must be set before LoadFamilies runs.
 */
using System;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using ModifyTopography.Common.Settings;
using System.IO;

namespace ModifyTopography.Families
{
    internal static class FamilyFunctions
    {
        public static void LoadFamilies()
        {
            // The first symbol whose Name matches exactly, with case counting, is taken, even if
            // several families share that type name.
            PluginSettings.NonAdaptivePointFS = new FilteredElementCollector(GlobalSettings.Document)
            .OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().FirstOrDefault(x => x.Name.Equals("NonAdaptivePointMT"));

            // Loading changes the document, so it runs inside its own transaction, separate from
            // those for the other two symbols.
            if (PluginSettings.NonAdaptivePointFS == null)
            {
                // If anything throws, the transaction is disposed without a commit and rolls back,
                // and the field stays null. A null return from LoadingFamilySymbol is also kept as
                // null, but that transaction still commits.
                try
                {
                    using (var t = new Transaction(GlobalSettings.Document))
                    {
                        t.Start("Load family");

                        PluginSettings.NonAdaptivePointFS = LoadingFamilySymbol(GlobalSettings.Document, "NonAdaptivePointMT");

                        t.Commit();
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            PluginSettings.AdaptivePointFS = new FilteredElementCollector(GlobalSettings.Document)
                .OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().FirstOrDefault(x => x.Name.Equals("AdaptivePointMT"));

            if (PluginSettings.AdaptivePointFS == null)
            {
                try
                {
                    using (var t = new Transaction(GlobalSettings.Document))
                    {
                        t.Start("Load family");

                        PluginSettings.AdaptivePointFS = LoadingFamilySymbol(GlobalSettings.Document, "AdaptivePointMT");

                        t.Commit();
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            PluginSettings.ConceptualMassFS = new FilteredElementCollector(GlobalSettings.Document)
                .OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().FirstOrDefault(x => x.Name.Equals("ConceptualMassMT"));

            if (PluginSettings.ConceptualMassFS == null)
            {
                try
                {
                    using (var t = new Transaction(GlobalSettings.Document))
                    {
                        t.Start("Load family");

                        PluginSettings.ConceptualMassFS = LoadingFamilySymbol(GlobalSettings.Document, "ConceptualMassMT");

                        t.Commit();
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Must be called inside an open transaction. It returns null when the version number can't
        /// be parsed, no matching file exists, or the load yields no symbol.
        /// </summary>
        public static FamilySymbol LoadingFamilySymbol(Document doc, string familyName)
        {
            const string familyDirectory = "Families";
            const string extensionFormat = ".rfa";

            var oDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            var dir = Path.Combine(oDir, familyDirectory);

            var revitApiSuccess = int.TryParse(doc.Application.VersionNumber, out var version);

            if (!revitApiSuccess) return null;

            var pathFamilyAsset = string.Empty;

            // With version 2024 it tries Families/2024/NAME.rfa, then 2023, 2022, 2021 and 2020,
            // and stops at the first file that exists. Below 2020 the loop never runs.
            for (var v = version; v >= 2020; v--)
            {
                pathFamilyAsset = Path.Combine(dir, v.ToString());
                pathFamilyAsset = Path.Combine(pathFamilyAsset, $"{familyName}{extensionFormat}");

                if (File.Exists(pathFamilyAsset)) break;
            }

            // After the loop the path holds the last one tried, so this check catches the case
            // where none of the folders had the file.
            if (!File.Exists(pathFamilyAsset)) return null;

            if (!doc.LoadFamilySymbol(pathFamilyAsset, familyName, new FamilyLoadOptions(), out var familySymbol) || familySymbol == null) return null;

            // Instances can't be placed from an inactive symbol, so it is activated, and the
            // document is regenerated to apply the change.
            if (!familySymbol.IsActive)
                familySymbol.Activate();

            doc.Regenerate();

            return familySymbol;
        }
    }

    /// <summary>
    /// Both callbacks return true with overwrite set, whether or not the family is in use. The
    /// loaded family therefore replaces any same-named one, including its parameter values, and
    /// shared families take the project's copy as source.
    /// </summary>
    class FamilyLoadOptions : IFamilyLoadOptions
    {
        bool IFamilyLoadOptions.OnFamilyFound(bool familyInUse, out bool overwriteParameterValues)
        {
            if (!familyInUse)
            {
                overwriteParameterValues = true;
                return true;
            }
            else
            {
                overwriteParameterValues = true;
                return true;
            }
        }

        bool IFamilyLoadOptions.OnSharedFamilyFound(
            Autodesk.Revit.DB.Family sharedFamily,
            bool familyInUse,
            out FamilySource source,
            out bool overwriteParameterValues)
        {
            if (!familyInUse)
            {
                source = FamilySource.Project;
                overwriteParameterValues = true;
                return true;
            }
            else
            {
                source = FamilySource.Project;
                overwriteParameterValues = true;
                return true;
            }
        }
    }
}
