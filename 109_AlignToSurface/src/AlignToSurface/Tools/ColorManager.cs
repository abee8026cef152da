/*
 * Gives a Revit material a flat colour. It copies the built-in appearance asset named "Paint,
 * Enamel, Glossy" into a new appearance asset element with an unused name. It then sets that
 * element's diffuse colour inside an edit scope and points the material at it. The method creates
 * and edits document elements, so it has to run where the document accepts changes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;

namespace AlignToSurface.Tools
{
    public class ColorManager
    {
        public ColorManager()
        {
        }
        private static bool IsDebugMode = true;

        public static void SetAppearanceColor(Material material, Color color)
        {
            Document doc = material.Document;

            // https://forum.dynamobim.com/t/setting-a-colour-for-materials/76993/2
            Asset colorAsset = doc.Application.GetAssets(AssetType.Appearance).FirstOrDefault(x => x.Name == "Paint, Enamel, Glossy");
            // These are the names already taken by appearance assets, so the new element does not
            // reuse one.
            List<string> existingAssetNames = new FilteredElementCollector(doc).OfClass(typeof(AppearanceAssetElement)).Cast<AppearanceAssetElement>().Select(x => x.Name).ToList();
            AppearanceAssetElement appearanceAssetElement = AppearanceAssetElement.Create(
                doc, GetUniqueName(ResourceStrings.cv(1072507087), existingAssetNames), colorAsset);
            // Asset properties can be changed only between Start and Commit of an
            // AppearanceAssetEditScope.
            using (var assetEditScope = new AppearanceAssetEditScope(appearanceAssetElement.Document))
            {
                // The generic diffuse property is cast with "as". If the asset has no such
                // four-component property, it is null and the next call throws.
                AssetPropertyDoubleArray4d ColorProperty = assetEditScope.Start(appearanceAssetElement.Id).FindByName(Generic.GenericDiffuse) as AssetPropertyDoubleArray4d;
                // The connected bitmap asset, if any, is read before the colour is set, and its
                // bitmap path is cleared so the flat colour shows instead of a texture.
                Asset renderingAsset = ColorProperty.GetSingleConnectedAsset();
                ColorProperty.SetValueAsColor(color);
                if (renderingAsset != null)
                    (renderingAsset.FindByName(UnifiedBitmap.UnifiedbitmapBitmap) as AssetPropertyString).Value = string.Empty;
                assetEditScope.Commit(true);
            }

            // The material is switched to the new asset only after the edit scope has been
            // committed.
            material.AppearanceAssetId = appearanceAssetElement.Id;
        }
        /// <summary>
        /// Returns the name unchanged if it is free. Otherwise it appends the lowest unused
        /// integer. For example, if "A" and "A0" exist but "A1" does not, the result is "A1".
        /// </summary>
        private static string GetUniqueName(string name, List<string> existingAssetNames)
        {
            if (!existingAssetNames.Any(x => x.Equals(name)))
            {
                return name;
            }
            // FirstOrDefault yields 0 if no suffix is free, so the result would be name + "0".
            int domain = Enumerable.Range(0, int.MaxValue).FirstOrDefault(x => !(existingAssetNames.Any(y => y.Equals(name + x))));
            return name + domain.ToString();
        }
    }
}
