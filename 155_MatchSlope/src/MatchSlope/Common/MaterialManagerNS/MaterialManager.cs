/*
 * Paints and unpaints every face of an element's solids with one highlight material kept in static
 * fields. PaintFaces must run before UnpaintFaces, because only GetMaterial sets the shared
 * document field that both paths use. The material is rebuilt when missing, deleted, or belonging
 * to another document, taking its color from HighlightSettings and a solid fill pattern. Painting,
 * removing paint and creating materials modify the document and need an open transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace MatchSlope.Common.MaterialManagerNS
{
    public class MaterialManager
    {
        /// <summary>
        /// Cached highlight material, reused across calls while valid and in the current document.
        /// </summary>
        private static Material _material;
        /// <summary>
        /// Document set by GetMaterial and used by every paint, unpaint and lookup helper.
        /// </summary>
        private static Autodesk.Revit.DB.Document _doc;

        public MaterialManager()
        {
        }
        public static void UnpaintFaces(Element elem)
        {
            // Removes paint from every solid face, whether or not PaintFaces painted it, using
            // _doc as left by the last GetMaterial call.
            IList<Face> faces = GetAllFaces(elem);
            UnpaintFaces(elem, faces);
        }
        private static void UnpaintFaces(Element elem,  IList<Face> faces)
        {
            foreach (var face in faces)
            {
                _doc.RemovePaint(elem.Id, face);
            }
        }

        public static void PaintFaces(UIApplication uiApplication, Element elem)
        {
            IList<Face> faces = GetAllFaces(elem);
            Material material = GetMaterial(uiApplication);
            PaintFaces(elem, faces, material);
        }        
        private static void PaintFaces(Element elem, IList<Face> faces, Material material)
        {
            foreach (var face in faces)
            {
                _doc.Paint(elem.Id, face, material.Id);
            }
        }
        
        private static IList<Face> GetAllFaces(Element elem)
        {
            // Only Solid objects at the top level of the geometry are read; solids nested inside
            // geometry instances are not included.
            return elem.get_Geometry(new Options()).Where(x => x is Solid).Cast<Solid>().SelectMany(x => x.Faces.Cast<Face>()).ToList();
        }
        private static Material GetMaterial(UIApplication uiApplication)
        {
            _doc = uiApplication.ActiveUIDocument.Document;
            // IsValidObject rejects a material that was deleted; the document check stops a
            // material from another open project being reused.
            if (_material == null || !_material.IsValidObject || !_material.Document.Equals(_doc))
            {
                _material = CreateProvisionalMaterial(uiApplication);
            }
            return _material;
        }

        private static Material CreateProvisionalMaterial(UIApplication uiApplication)
        {
            Color color = NordeZa.InterfaceTools.HighlightTools.HighlightSettings.Get().Item1;
            var colorId = GetFirstSolidFillForegroundFillPatternElementId();
            // The material is created before the appearance step, so it exists even if that step
            // fails.
            Material material = SetMaterial(color, colorId);
            try
            {
                // Failures while creating the asset are swallowed and the material keeps its
                // default appearance; an InvalidElementId result likewise leaves it unset.
                ElementId appearanceAssetElementId = NordeZa.InterfaceTools.HighlightTools.HighlightSettings.CreateNewAppearanceAssetElement(_doc, color, 1);
                if (!appearanceAssetElementId.Equals(ElementId.InvalidElementId))
                {
                    material.AppearanceAssetId = appearanceAssetElementId;
                }
            } catch (Exception)
            {
            }
            return material;
        }

        private static ElementId GetFirstSolidFillForegroundFillPatternElementId()
        {
            // Falls back to InvalidElementId when no solid fill pattern exists in the document.
            return (new FilteredElementCollector(_doc).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().FirstOrDefault(x => x.GetFillPattern().IsSolidFill))?.Id ?? ElementId.InvalidElementId;
        }

        private static Material SetMaterial(Color newColor, ElementId solidFillID)
        {
            string name = GetUnusedNewMaterialName("LorriRen_Highlight");
            ElementId tempMaterialTypeID = Material.Create(_doc, name);
            Material newMaterial = (_doc.GetElement(tempMaterialTypeID) as Material);
            newMaterial.SurfaceBackgroundPatternColor = newColor;
            newMaterial.SurfaceForegroundPatternColor = newColor;
            newMaterial.CutBackgroundPatternColor = newColor;
            newMaterial.CutForegroundPatternColor = newColor;
            newMaterial.SurfaceBackgroundPatternId = solidFillID;
            newMaterial.SurfaceForegroundPatternId = solidFillID;
            newMaterial.CutBackgroundPatternId = solidFillID;
            newMaterial.CutForegroundPatternId = solidFillID;
            return newMaterial;
        }

        
        /// <summary>
        /// Check if supplied name exists in document based on material names - if it does, add a number to the end
        /// </summary>
        /// <param name="origName">A string defines the origin name of the material.</param>
        /// <returns>A new name string.</returns>
        static string GetUnusedNewMaterialName(string origName)
        {
            List<string> matNames = new FilteredElementCollector(_doc).OfClass(typeof(Material)).Select(x => x.Name).ToList();
            if (!matNames.Any(x => x.Equals(origName, StringComparison.CurrentCulture)))
            {return origName;}
            // Appends a four-digit counter and takes the first free name: with the base name and
            // base_0000 taken, base_0001 is returned.
            return Enumerable.Range(0, int.MaxValue).Select(i => origName + $"_{i.ToString("D" + 4)}").FirstOrDefault(x => !matNames.Contains(x));
        }
    }
}
