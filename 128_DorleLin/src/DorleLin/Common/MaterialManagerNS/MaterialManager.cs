/*
 * Paints and unpaints every face of an element's solids with one material shared across calls.
 * PaintFaces gets the faces, then GetMaterial stores the element's document in the static doc
 * field and reuses or rebuilds the cached material. The painting, pattern lookup, naming and
 * creation steps all read that field, so they depend on GetMaterial having run first. A new
 * material takes its colour from a per-user text file, or a default, with a solid fill pattern
 * when one exists.
 */
using Autodesk.Revit.DB;
using DorleLin.Common.ColorManagerNS;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DorleLin.Common.MaterialManagerNS
{
    public class MaterialManager
    {
        /// <summary>
        /// Cached across calls; rebuilt only when missing, deleted from its document, or from another document.
        /// </summary>
        private static Material material;
        /// <summary>
        /// Set only by GetMaterial, to the document of the last PaintFaces call.
        /// </summary>
        private static Document doc;

        public MaterialManager() 
        {
        }

        /// <summary>
        /// Unpaints the same faces PaintFaces paints, working from elem.Document without the cached
        /// state.
        /// </summary>
        public static void UnpaintFaces(Element elem)
        {
            IList<Face> faces = GetFaces(elem);
            RemovePaint(elem, faces);
        }

        private static void RemovePaint(Element elem, IList<Face> faces)
        {
            foreach (Face item in faces)
            {
                elem.Document.RemovePaint(elem.Id, item);
            }
        }

        public static void PaintFaces(Element elem)
        {
            IList<Face> faces = GetFaces(elem);
            Material material = GetMaterial(elem.Document);
            PaintFaces(elem, faces, material);
        }

        private static void PaintFaces(Element elem, IList<Face> faces, Material paintMaterial)
        {
            foreach (Face item in faces)
            {
                doc.Paint(elem.Id, item, paintMaterial.Id);
            }
        }

        /// <summary>
        /// Only objects whose type is exactly Solid are read, so solids nested in geometry
        /// instances give no faces.
        /// </summary>
        private static IList<Face> GetFaces(Element elem)
        {
            return (from solid in elem.get_Geometry(new Options()).Where((GeometryObject c) => 
            c.GetType() == typeof(Solid)).Cast<Solid>() 
                    from Face face in solid.Faces 
                    select face).ToList();
        }

        private static Material GetMaterial(Document document)
        {
            doc = document;
            // IsValidObject catches a material deleted or belonging to a closed document; one of
            // another open document is made again too.
            if (material == null || !material.IsValidObject || !material.Document.Equals(document))
            {
                material = GetMaterial(document.Application.VersionNumber);
            }
            return material;
        }

        private static Material GetMaterial(string version)
        {
            // The default (0, 59, 186) is used when the file is missing, has no ColorMaterial
            // line, or its value does not parse.
            Color color = GetColorFromCfgFile(version) ?? 
                new Color(0, 59, 186);
            
            ElementId patternId = GetPatternId();
            Material material = GetMaterial(color, patternId);
            ColorManager.SetAppearanceColor(material, color);
            return material;
        }

        private static ElementId GetPatternId()
        {
            return new FilteredElementCollector(doc).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().FirstOrDefault((FillPatternElement f) => f.FillPattern.IsSolidFill)?.Id ?? ElementId.InvalidElementId;
        }

        private static Color GetColorFromCfgFile(string version)
        {
            string environmentUserName = Environment.UserName;
            Color result = null;
            // The folder is the fixed prefix with the Revit version number appended, and the file
            // is named after the Windows user name.
            string path = ($"{"C:/ProgramData/Autodesk/ApplicationPlugins/ShapeByTopography" + version}/" + environmentUserName + ".txt");
            if (!File.Exists(path))
            {
                return null;
            }
            using (StreamReader streamReader = new StreamReader(path))
            {
                string text;
                // Every ColorMaterial line is parsed and the last one wins; one unparsable value
                // returns null even after a valid line.
                while ((text = streamReader.ReadLine()) != null)
                {
                    if (!text.StartsWith("ColorMaterial"))
                    {
                        continue;
                    }
                    if (!int.TryParse(text.Split('=')[1], out var colorValue))
                    {
                        return null;
                    }
                    result = GetColorFromInt(colorValue);
                }
            }
            return result;
        }

        /// <summary>
        /// Red sits in the lowest byte: 12204800 gives red 12204800 % 256 = 0, green 47675 % 256 =
        /// 59, blue 186, the default colour. Bits above the third byte are discarded.
        /// </summary>
        private static Color GetColorFromInt(int value)
        {
            int red = value % 256;
            int green = value / 256 % 256;
            int blue = value / 65536 % 256;
            return new Color((byte)red, (byte)green, (byte)blue);
        }

        /// <summary>
        /// Surface and cut, foreground and background all get the same colour and pattern; with no
        /// solid fill the invalid id is passed through. Material.Create needs an open transaction.
        /// </summary>
        private static Material GetMaterial(Color color, ElementId patternId)
        {
            string name = CreateNewMaterialName("ShapeByTopography");
            ElementId elementId = Material.Create(doc, name);
            Material newMaterial = doc.GetElement(elementId) as Material;
            newMaterial.SurfaceBackgroundPatternColor = color;
            newMaterial.SurfaceForegroundPatternColor = color;
            newMaterial.CutBackgroundPatternColor = color;
            newMaterial.CutForegroundPatternColor = color;
            newMaterial.SurfaceBackgroundPatternId = patternId;
            newMaterial.SurfaceForegroundPatternId = patternId;
            newMaterial.CutBackgroundPatternId = patternId;
            newMaterial.CutForegroundPatternId = patternId;
            return newMaterial;
        }

        /// <summary>
        /// Returns the base name when unused, otherwise the first free name with a counter: with
        /// ShapeByTopography and ShapeByTopography(0) taken it returns ShapeByTopography(1).
        /// </summary>
        private static string CreateNewMaterialName(string baseName)
        {
            string originalMaterial = baseName;
            List<string> list = (from Material m in new FilteredElementCollector(doc).OfClass(typeof(Material)) 
                                 select m.Name).ToList();
            if (!list.Any((string m) => m == originalMaterial))
            {
                return originalMaterial;
            }
            return (from i in Enumerable.Range(0, int.MaxValue)
                    select originalMaterial + $"({i})").FirstOrDefault((string m) => list.All((string i) => i != m));
        }
    }
}
