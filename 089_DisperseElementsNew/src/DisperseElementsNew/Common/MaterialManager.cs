/*
 * Paints every face of an element's solids with a shared highlight material, or removes paint from
 * those faces. The material is created on first use per document and cached in a static field; its
 * colour comes from a user style file when one exists, with a fixed colour as the fallback. The
 * static doc field is set only when the material is fetched, and the painting, fill-pattern
 * lookup, naming and creation steps all read it, so PaintFaces must get the material before it
 * paints. Paint, RemovePaint and Material.Create change the document, so Revit requires an open
 * transaction.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DisperseElementsNew.Common
{
    public class MaterialManager
    {
        private static Autodesk.Revit.DB.Material CheckRiskMaterial;
        private static Document doc; 

        public MaterialManager()
        {

        }

        public static void UnpaintFaces(Element elem)
        {
            var faces = GetElementFaces(elem);
            RemovePaintOfElementFaces(elem, faces);
        }

        private static void RemovePaintOfElementFaces(Element elem, IList<Autodesk.Revit.DB.Face> faces)
        {
            foreach (Autodesk.Revit.DB.Face face in faces)
            {
                // Uses the element's own document rather than the static doc, so unpainting works
                // before any painting call.
                elem.Document.RemovePaint(elem.Id, face);
            }
        }

        public static void PaintFaces(Element elem)
        {
            var faces = GetElementFaces(elem);
            var mat = TryGetOrCreateCheckRiskMaterial(elem.Document);
            PaintElementFaces(elem, faces, mat);
        }

        private static void PaintElementFaces(Element elem, IList<Autodesk.Revit.DB.Face> faces, Autodesk.Revit.DB.Material mat)
        {
            foreach (Autodesk.Revit.DB.Face face in faces)
            {
                doc.Paint(elem.Id, face, mat.Id);
            }
        }

        private static IList<Autodesk.Revit.DB.Face> GetElementFaces(Element elem)
        {
            // Geometry comes from default Options; non-solid objects and solids with no faces are
            // skipped, and null geometry gives an empty list.
            IList<Autodesk.Revit.DB.Face> resultFaces = elem.get_Geometry(new Options())?
                                .Where(t => t is Solid)
                                .Where(t => (t as Solid).Faces.Size != 0)
                                .Cast<Solid>()
                                .SelectMany(t => t.Faces.Cast<Autodesk.Revit.DB.Face>())
                                .ToList();
            if (resultFaces == null)
                resultFaces = new List<Autodesk.Revit.DB.Face>();

            return resultFaces;
        }
        
        private static Material TryGetOrCreateCheckRiskMaterial(Document doc)
        {
            MaterialManager.doc = doc;

            // The cached material is reused unless it has become invalid, for example when its
            // document is closed, or it belongs to a different document.
            if (CheckRiskMaterial == null || !CheckRiskMaterial.IsValidObject || !CheckRiskMaterial.Document.Equals(doc))
                CheckRiskMaterial = TryGetOrCreateCheckRiskMaterial(doc.Application.VersionNumber);
            return CheckRiskMaterial;
        }

        private static Material TryGetOrCreateCheckRiskMaterial(string revitVersion)
        {
            // If there is no style file or no readable colour, the fixed colour is used.
            Autodesk.Revit.DB.Color color = TryGetColorFromReportStyle(revitVersion) ?? new Autodesk.Revit.DB.Color(0, 59, 186);

            var id = GetFillPatternId();
            var mat = CreateMaterial(color, id);
            ColorManager.SetAppearanceColor(mat, color);

            return mat;
        }

        private static ElementId GetFillPatternId()
        {
            var id = new FilteredElementCollector(doc).OfClass(typeof(FillPatternElement))
                .Cast<FillPatternElement>().FirstOrDefault(x => x.Name == "Сплошная заливка")?.Id ?? ElementId.InvalidElementId;
            return id;
        }

        private static Color TryGetColorFromReportStyle(string applicationPluginsName)
        {
            string userName = System.Environment.UserName;
            Color color = null;
            // The file is chosen by the Revit version number and sits in the current user's
            // roaming application data.
            string appPath = @"C:\Users\" + userName + @"\AppData\Roaming\ModPlus\ReportStyles\" + applicationPluginsName + @".mps";
            if (!System.IO.File.Exists(appPath))
                return null;

            using (var reader = new System.IO.StreamReader(appPath))
            {
                while (true)
                {
                    var line = reader.ReadLine();

                    if (line == null)
                        break;
                    // Reading continues after a match, so the last ErrorBackground line wins; a
                    // non-integer value ends the search with null.
                    if (!line.StartsWith("ErrorBackground"))
                        continue;

                    string arrColor = line.Split('=')[1];
                    if (!int.TryParse(arrColor, out int colorInt))
                        return null;

                    color = ConvertFromIntToColor(colorInt);
                }
            }

            return color;
        }

        /// <summary>
        /// Splits a packed integer into bytes, lowest first, and passes them to Color in that
        /// order. Example: 255 gives Color(255, 0, 0), and 65536 gives Color(0, 0, 1).
        /// </summary>
        private static Color ConvertFromIntToColor(int colorInt)
        {
            int b = colorInt % 256;
            int g = (colorInt / 256) % 256;
            int r = (colorInt / 256 / 256) % 256;
            return new Color((byte)b, (byte)g, (byte)r);
        }

        /// <summary>
        /// Uses one colour and one pattern id for surface and cut, foreground and background; an
        /// invalid pattern id from GetFillPatternId is passed on as it is.
        /// </summary>
        private static Material CreateMaterial(Color color, ElementId id)
        {
            string materialName = FindMaterialNameFramer("Отмывка");
            var materialId = Material.Create(doc, materialName);
            var mat = doc.GetElement(materialId) as Material;

            mat.SurfaceBackgroundPatternColor = color;
            mat.SurfaceForegroundPatternColor = color;
            mat.CutBackgroundPatternColor = color;
            mat.CutForegroundPatternColor = color;

            mat.SurfaceBackgroundPatternId = id;
            mat.SurfaceForegroundPatternId = id;
            mat.CutBackgroundPatternId = id;
            mat.CutForegroundPatternId = id;
            return mat;
        }

        /// <summary>
        /// Returns the name unchanged if no material uses it; otherwise returns the first free
        /// numbered variant. Example: with X and X0 taken, X gives X1.
        /// </summary>
        private static string FindMaterialNameFramer(string materialName)
        {
            List<string> allMaterialsNames = new FilteredElementCollector(doc).OfClass(typeof(Material)).Select(x => x.Name).ToList();
            bool isMaterialNameNonUnique = allMaterialsNames.Any(x => x == materialName);
            if (!isMaterialNameNonUnique)
                return materialName;
            materialName = Enumerable.Range(0, int.MaxValue).Select(x => materialName + x).FirstOrDefault(x => !allMaterialsNames.Contains(x));
            return materialName;
        }
    }
}
