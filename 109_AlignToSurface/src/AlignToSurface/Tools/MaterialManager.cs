/*
 * Paints every top-level solid face of an element with an overlay material, or removes paint from
 * those faces. The material is created on first use and cached in a static field. It is rebuilt
 * when it is missing, no longer valid, or belongs to another document. Its colour comes from a
 * per-user text file when one is found, and a default otherwise. The static _doc is shared by
 * every helper, so the public entry points must set it before the helpers read it. Painting and
 * creating elements change the document.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.IO;

namespace AlignToSurface.Tools
{
    public class MaterialManager
    {
        /// <summary>
        /// Shared across all calls and documents. GetMaterial checks its validity and owning
        /// document before reusing it.
        /// </summary>
        private static Material _material;
        /// <summary>
        /// Set by UnpaintFaces and GetMaterial. It is read by RemovePaint, Paint,
        /// CreateFillPatternId, CreateMaterial and GetUniqueName.
        /// </summary>
        private static Document _doc;

        public MaterialManager()
        {
        }
        public static void UnpaintFaces(Element elem)
        {
            // Must be assigned before RemovePaint, which paints through _doc rather than
            // elem.Document.
            _doc = elem.Document;
            IList<Face> faces = GetFaces(elem);
            RemovePaint(elem, faces);
        }

        private static void RemovePaint(Element elem, IList<Face> faces)
        {
            foreach (Face face in faces)
            {
                _doc.RemovePaint(elem.Id, face);
            }
        }

        public static void PaintFaces(Element elem)
        {
            IList<Face> faces = GetFaces(elem);

            // GetMaterial also sets _doc, and Paint relies on that, so this call has to come
            // before Paint.
            Material material = GetMaterial(elem.Document);

            Paint(elem, faces, material);
        }

        private static void Paint(Element elem, IList<Face> faces, Material material)
        {
            foreach (Face face in faces)
            {
                _doc.Paint(elem.Id, face, material.Id);
            }
        }

        private static IList<Face> GetFaces(Element elem)
        {
            // Uses default Options and keeps only Solid objects at the top level of the geometry.
            // Solids nested in geometry instances are not painted.
            return elem.get_Geometry(new Options()).Where(o => o is Solid).Cast<Solid>().SelectMany(o => o.Faces.Cast<Face>()).ToList();
        }

        private static Material GetMaterial(Document doc)
        {
            _doc = doc;
            if (_material == null || !_material.IsValidObject || !_material.Document.Equals(doc))
            {
                _material = GetMaterial(doc.Application.VersionNumber);
            }
            return _material;
        }

        /// <summary>
        /// Builds a fresh material each time it is called. The caller above decides when to call
        /// it, so the material is not duplicated on every paint.
        /// </summary>
        private static Material GetMaterial(string version)
        {
            // Revit's Color takes red, green and blue, so the default is RGB (0, 59, 186).
            Color color = GetColorFromTxt(version) ?? new Color(0, 59, 186);

            ElementId fillPatternId = CreateFillPatternId();

            Material material = CreateMaterial(color, fillPatternId);

            ColorManager.SetAppearanceColor(material, color);

            return material;
        }

        private static ElementId CreateFillPatternId()
        {
            // Uses the first valid fill pattern in the document. If there is none,
            // InvalidElementId is passed on.
            return new FilteredElementCollector(_doc).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().FirstOrDefault(o => o.IsValidObject)?.Id ?? ElementId.InvalidElementId;
        }

        private static Color GetColorFromTxt(string version)
        {
            string userName = System.Environment.UserName;
            Color result = null; 
            // The path is relative, so the file is looked up in the process's current working
            // directory.
            string path = "MyThisUser_" + userName + "_" + version + ".txt";

            if (!File.Exists(path))
            {
                return null;
            }

            using (StreamReader file = new StreamReader(path))
            {
                string line;
                while ((line = file.ReadLine()) != null)
                {
                    // Every line starting with MenuColor is parsed, so the last one wins. A value
                    // that is not an integer makes the whole method return null.
                    if (line.StartsWith("MenuColor"))
                    {
                        if (!int.TryParse(line.Split('=')[1], out int colorInt))
                        {
                            return null;
                        }
                        result = GetRevitColorFromString(colorInt);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Splits the integer into its low, middle and high bytes, which become Color's red, green
        /// and blue arguments in that order. For example, 255 gives (255, 0, 0) and 65280 gives (0,
        /// 255, 0).
        /// </summary>
        private static Color GetRevitColorFromString(int colorInt)
        {
            int b, g, r;
            b = colorInt % 256;
            g = (colorInt / 256) % 256;
            r = (colorInt / 256 / 256) % 256;
            return new Color((byte)b, (byte)g, (byte)r);
        }

        /// <summary>
        /// Applies the same colour and fill pattern to the foreground and background of both
        /// surface and cut patterns.
        /// </summary>
        private static Material CreateMaterial(Color color, ElementId fillPatternId)
        {
            string uniqueName = GetUniqueName("!AlignToSurface_Overlay_Material");
            ElementId elementId = Material.Create(_doc, uniqueName);
            Material result = _doc.GetElement(elementId) as Material;
            result.SurfaceBackgroundPatternColor = color;
            result.SurfaceForegroundPatternColor = color;
            result.CutBackgroundPatternColor = color;
            result.CutForegroundPatternColor = color;
            result.SurfaceBackgroundPatternId = fillPatternId;
            result.SurfaceForegroundPatternId = fillPatternId;
            result.CutBackgroundPatternId = fillPatternId;
            result.CutForegroundPatternId = fillPatternId;
            return result;
        }
        private static string GetUniqueName(string name)
        {
            List<string> existingMaterialNames = new FilteredElementCollector(_doc).OfClass(typeof(Material)).Select(o => o.Name).ToList();
            if (!existingMaterialNames.Any(o => o.Equals(name)))
            {
                return name;
            }
            // Same scheme as the appearance-asset naming: the first integer suffix not already
            // used by a material, such as name + "0" and then name + "1".
            return Enumerable.Range(0, int.MaxValue).Select(o => name + o).FirstOrDefault(o => !existingMaterialNames.Any(n => n.Equals(o)));
        }
    }
}
