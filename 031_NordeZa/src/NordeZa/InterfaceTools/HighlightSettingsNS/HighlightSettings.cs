/*
 * Reads Revit's selection colour and semi-transparency setting, and builds highlight materials: a
 * new AppearanceAssetElement is created from the application's "Generic" appearance asset, then
 * its diffuse colour and transparency are set inside an edit scope. The element name starts from
 * Highlight037 and gets a numeric suffix when needed, so it does not clash with any appearance
 * asset element already in the document.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
namespace NordeZa.InterfaceTools.HighlightSettingsNS
{
    public class HighlightSettings : IHighlightSettings
    {
        public HighlightSettings()
        {
        }

        /// <summary>
        /// Returns the colour Revit uses for selected elements, paired with its semi-transparent
        /// selection flag.
        /// </summary>
        public (Color, bool) Get()
        {
            var res = ColorOptions.GetColorOptions();
            return (res.SelectionColor, res.SelectionSemitransparent);
        }

        public ElementId CreateNewAppearanceAssetElement(Document doc, Color color, double transparency)
        {
            try
            {
                var genAsset = doc.Application.GetAssets(AssetType.Appearance)
                    .FirstOrDefault(x => x.Name == "Generic");
                // Names of every appearance asset element in the document, collected so the new
                // element's name can be checked against them.
                var genAssetElementExist = new FilteredElementCollector(doc)
                    .OfClass(typeof(AppearanceAssetElement))
                    .Cast<AppearanceAssetElement>();
                var existElementNames = genAssetElementExist.Select(x => x.Name).ToList();
                var genAssetElement = AppearanceAssetElement.Create(doc, GetUniqueName("Highlight037", existElementNames), genAsset);
                // Asset properties can only be changed between Start and Commit of this scope; the
                // element keeps the Generic values until the commit.
                using (var editScope = new AppearanceAssetEditScope(genAssetElement.Document))
                {
                    var modifiedGenAsset = editScope.Start(genAssetElement.Id);
                    AssetPropertyDoubleArray4d colorProperty = modifiedGenAsset
                        .FindByName("generic_diffuse") as AssetPropertyDoubleArray4d;
                    // The bitmap asset attached to the diffuse property is taken before the colour
                    // is set, and its image path is emptied afterwards.
                    var bitmap = colorProperty.GetSingleConnectedAsset();
                    colorProperty.SetValueAsColor(color);
                    ((bitmap.FindByName("unifiedbitmap_Bitmap"))
                        as AssetPropertyString).Value = string.Empty;
                    ((modifiedGenAsset
                            .FindByName("generic_transparency") as AssetPropertyDouble)).Value = transparency;
                    editScope.Commit(true);
                }
                return genAssetElement.Id;
            }
            catch
            {
                // Any exception, including a property lookup that returns null, ends here, so
                // callers must check for InvalidElementId rather than catch errors.
                return ElementId.InvalidElementId;
            }
        }

        /// <summary>
        /// Returns baseName if it is free, otherwise baseName plus the smallest non-negative
        /// integer not yet taken; for example, with Highlight037 and Highlight0370 present, i=0 is
        /// taken and i=1 gives Highlight0371.
        /// </summary>
        private static string GetUniqueName(string baseName, List<string> existingNames)
        {
            if (!existingNames.Any(x => x == baseName))
                return baseName;
            var suffix = Enumerable.Range(0, int.MaxValue)
                .FirstOrDefault(i => !existingNames.Any(x => x == baseName + i));
            return baseName + suffix;
        }
    }
}
