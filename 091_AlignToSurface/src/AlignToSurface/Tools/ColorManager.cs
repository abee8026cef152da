/*
 * Gives a Revit material a solid appearance colour. It copies the first library appearance asset
 * in the Color subcategory into a new, uniquely named appearance asset element, sets that
 * element's generic diffuse colour, and points the material at it.
 */
namespace AlignToSurface.Tools
{
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Visual;

    public class ColorManager
    {
        public ColorManager()
        {
        }
        
        private static bool _testRelease = true;

        /// <summary>
        /// Creates an element in the material's document, so it needs an open transaction; each
        /// call adds one more appearance asset element.
        /// </summary>
        public static void SetAppearanceColor(Material material,Color color)
        {
            var doc = material.Document;
            var appearanceAsset = doc.Application.GetAssets(AssetType.Appearance)
                .FirstOrDefault(x => x.Subcategory == "Color");
            var names = new FilteredElementCollector(doc)
                .OfClass(typeof(AppearanceAssetElement))
                .Cast<AppearanceAssetElement>()
                .Select(x => x.Name)
                .ToList();
            var appearanceAssetElement = AppearanceAssetElement.Create(doc,
                GetNameNotIn(Constants.GenericName, names), appearanceAsset);
            using(var editScope = new AppearanceAssetEditScope(appearanceAssetElement.Document))
            {
                
                var asset = editScope
                    .Start(appearanceAssetElement.Id)
                    .FindByName(Generic.GenericDiffuse) as AssetPropertyDoubleArray4d;
                var connectedAsset = asset.GetSingleConnectedAsset();

                asset.SetValueAsColor(color);
                
                // Blanks the bitmap path of any texture connected to the diffuse property, so the
                // plain colour is what shows.
                if (connectedAsset != null)
                {
                    (connectedAsset
                        .FindByName(UnifiedBitmap.UnifiedbitmapBitmap) as AssetPropertyString)
                        .Value = string.Empty;
                }

                editScope.Commit(_testRelease);
            }
            material.AppearanceAssetId = appearanceAssetElement.Id;
        }

        /// <summary>
        /// Returns name unchanged if it is free, otherwise appends the smallest non-negative
        /// integer not yet used: with Generic and Generic0 taken, it returns Generic1.
        /// </summary>
        private static string GetNameNotIn(string name,List<string> names)
        {
            if (names.Any(x => x == name))
            {
                var suffix = Enumerable.Range(0, int.MaxValue)
                    .FirstOrDefault(x => names.All(y => y != $"{name}{x}"));
                return $"{name}{suffix}";
            }

            return name;
        }
    }
}
