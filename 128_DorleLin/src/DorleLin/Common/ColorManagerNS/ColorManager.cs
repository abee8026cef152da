/*
 * Gives a material a new appearance asset created from the application's "Opaque" appearance
 * asset, sets that asset's diffuse color and assigns it to the material. The new asset's name is
 * made unique against every appearance asset element already in the document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorleLin.Common.ColorManagerNS
{
    public class ColorManager
    {
        public ColorManager() { }
        private static bool indexing = true;

        public static void SetAppearanceColor(Material material, Color color)
        {
            Document document = material.Document;
            Asset asset = document.Application.GetAssets(AssetType.Appearance)
                .FirstOrDefault(x => x.Name == "Opaque");
            List<string> names = new FilteredElementCollector(document).OfClass(typeof(AppearanceAssetElement))
                .Cast<AppearanceAssetElement>()
                .Select(x => x.Name).ToList();
            AppearanceAssetElement appearanceAssetElement = AppearanceAssetElement.Create(document, SetContinuousName(StringTable.fa(1658894339), names), asset);
            
            using (AppearanceAssetEditScope appearanceAssetEditScope = new AppearanceAssetEditScope(appearanceAssetElement.Document))
            {
                AssetPropertyDoubleArray4d generic_diffuse = appearanceAssetEditScope.Start(appearanceAssetElement.Id).FindByName("generic_diffuse") as AssetPropertyDoubleArray4d;
                // The connected asset is read before the color is set; when one exists, its
                // unifiedbitmap_Bitmap path is emptied before the edit scope commits.
                Asset target = generic_diffuse.GetSingleConnectedAsset();
                try
                {
                    // Any exception thrown while setting the color is swallowed, so the scope
                    // still commits.
                    generic_diffuse?.SetValueAsColor(color);
                }
                catch (Exception) { }

                if (target != null)
                    (target.FindByName("unifiedbitmap_Bitmap") as AssetPropertyString).Value = string.Empty;
                appearanceAssetEditScope.Commit(true);
            }
            material.AppearanceAssetId = appearanceAssetElement.Id;
        }

        /// <summary>
        /// Returns setName unchanged when no existing name matches it. Otherwise it appends the
        /// lowest integer from 0 that is not yet taken, so names {"A", "A0"} give "A1".
        /// </summary>
        static string SetContinuousName(string setName, List<string> name)
        {
            if (name.Any(x => x.Equals(setName)))
            {
                int index = Enumerable.Range(0, int.MaxValue).FirstOrDefault(i => !name.Contains(setName + i.ToString()));

                return setName + index.ToString();
            }
            
            return setName;
        }
    }
}
