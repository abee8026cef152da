/*
 * Builds and deletes Revit elements in the document held by GraphicStylesBL, and sets their
 * graphics in the active view. Curves get GraphicStylesBL's line style, go into a wireframe, and
 * become a generic-model DirectShape. SetLineStyleForDSElement then overrides that element's
 * surface and line graphics in the active view. The fill pattern comes from a name search. The
 * colors come from a per-user material-browser file, with fixed fallback colors when the file or
 * its keys are missing.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurbRampCreator.Main;

namespace CurbRampCreator.Common
{
    /// <summary>
    /// Util methods for mehtods that interface with Revit's database.
    /// </summary>
    public static class InterfaceUtils
    {
        /// <summary>
        /// Creates a Revit DirectShape from a curve.
        /// </summary>
        /// <param name="curve"> Curve to convert to a DirectShape. </param>
        /// <returns>Element ID of resulting DirectShape.</returns>
        public static ElementId CreateDirShape(Curve curve)
        {
            // A null curve returns InvalidElementId without touching the document; otherwise it is
            // wrapped in a one-item list so both overloads share one creation path.
            return (curve == null) ? ElementId.InvalidElementId : CreateDirShape(new List<Curve> { curve });
        }

        /// <summary>
        /// Creates a Revit DirectShape from a list of curves.
        /// </summary>
        /// <param name="curves"> Curves to convert to a DirectShape. </param>
        /// <returns>Element ID of resulting DirectShape.</returns>
        public static ElementId CreateDirShape(IList<Curve> curves)
        {
            // Null or empty input yields InvalidElementId, so callers must check the returned id
            // rather than expect an exception.
            if (curves == null || !curves.Any()) return ElementId.InvalidElementId;

            // Any exception in building, creating or committing is swallowed and reported only as
            // InvalidElementId.
            try
            {
                var wireFrame = new WireframeBuilder();
                var catId = new ElementId(BuiltInCategory.OST_GenericModel);

                foreach (var curve in curves)
                {
                    // This changes the caller's own curve objects, not copies, so they keep the
                    // line style after the call.
                    curve.SetGraphicsStyleId(GraphicStylesBL.LineStyle.Id);
                    wireFrame.AddCurve(curve);
                }

                // Revit throws when a Transaction is started while one is already open, so a
                // modifiable document means the shape is created inside the caller's transaction.
                if (GraphicStylesBL.Doc.IsModifiable)
                {
                    var ds = DirectShape.CreateElement(GraphicStylesBL.Doc, catId);
                    ds.SetShape(wireFrame);

                    return ds.Id;
                }                

                // Otherwise the method opens and commits its own transaction, so the new element
                // is already committed when its id is returned.
                using (var tx = new Transaction(GraphicStylesBL.Doc))
                {
                    tx.Start("Create Direc Shape");
                    var ds = DirectShape.CreateElement(GraphicStylesBL.Doc, catId);
                    ds.SetShape(wireFrame);
                    tx.Commit();
                    return ds.Id;
                }
            }
            catch { return ElementId.InvalidElementId; }
        }

        /// <summary>
        /// Null entries are dropped before deleting, but a null list itself throws from the Where
        /// call. Deletion always runs in a transaction opened here.
        /// </summary>
        public static void Delete(IList<ElementId> ids)
        {
            var toDelete = ids.Where(a => a != null).ToList();
            
            // Returns before starting a transaction when AnyAndNotNull reports nothing to delete.
            if (!toDelete.AnyAndNotNull()) return;

            using (var tx = new Transaction(GraphicStylesBL.Doc))
            {
                tx.Start("Delete Element");
                GraphicStylesBL.Doc.Delete(toDelete);
                tx.Commit();
            }

        }

        /// <summary>
        /// Can set a linestyle for a DirectShape element.
        /// </summary>
        /// <param name="doc"> Current document. </param>
        /// <param name="elem"> DirectShape in which style will be applied. </param>
        public static void SetLineStyleForDSElement(Document doc, Element elem)
        {
            // Overrides are stored per view, so only the active view shows the new look.
            var view = doc.ActiveView;

            var graphicSettings = view.GetElementOverrides(elem.Id);

            var solidFillId = GetSolidFillElementId(doc);

            var colors = GetTheColorsOrDefault(doc);

            // The pattern is only set when a match was found, but the colors, transparency and
            // line weight are applied either way.
            if (!solidFillId.Equals(ElementId.InvalidElementId))
            {
                graphicSettings.SetSurfaceForegroundPatternId(solidFillId);
            }

            graphicSettings.SetSurfaceForegroundPatternColor(colors.curColor);
            // Transparency is on Revit's 0–100 scale, so 90 leaves the surface mostly see-through.
            // Line weight 8 is a Revit pen number.
            graphicSettings.SetSurfaceTransparency(90);
            graphicSettings.SetProjectionLineColor(colors.curColor);
            graphicSettings.SetProjectionLineWeight(8);
            // This writes to the document and no transaction is started here, so the caller must
            // have one open.
            view.SetElementOverrides(elem.Id, graphicSettings);
        }

        /// <summary>
        /// Get first fill element ID from GraphicStylesLib or default ElementID.
        /// </summary>
        /// <param name="doc"> Current document. </param>
        /// <returns> A fill element id. </returns>
        private static ElementId GetSolidFillElementId(Document doc)
        {
            var fillPatterns = new FilteredElementCollector(doc)
                .OfClass(typeof(FillPatternElement))
                .Cast<FillPatternElement>()
                ;

            // Takes the first pattern whose name starts with the prefix; when none match,
            // InvalidElementId comes back.
            var solidFillEl = fillPatterns.FirstOrDefault(a => a.Name.StartsWith("GraphicStylesLib")) ;

            var id = (solidFillEl == null) ? ElementId.InvalidElementId : solidFillEl.Id ;
            return id;
        }

        /// <summary>
        /// Search for .cur file and try to retrieve colors for check rendering.
        /// If not found, return default colors.
        /// </summary>
        /// <param name="doc"> Current Document. </param>
        /// <returns> Color in which element will be colored. </returns>
        private static (Color curColor, Color backgroundColor, bool hasFill) GetTheColorsOrDefault(Document doc)
        {
            // The tuple's starting value is replaced at once, so the result comes entirely from
            // GetCurColor.
            var result = (curColor: (Color)null, backgroundColor: (Color)null, hasFill: false);
            result = GetCurColor(doc);

            return result;
        }

        private static (Color curColor, Color backgroundColor, bool hasFill) GetCurColor(Document doc)
        {
            var uiApp = new UIApplication(doc.Application);
            var userName = System.Environment.UserName;
            Color firstColor = null, backgroundColor = null;
            bool? hasFill = null;
            string line = null;
            // The path is built from the Windows user name and the running Revit version number,
            // under the usual roaming profile folder.
            var fileLocation = $@"C:\Users\{userName}\AppData\Roaming\Autodesk\MaterialBrowser\{uiApp.Application.VersionNumber}\CheckStandardMaterials.cur";

            if (!System.IO.File.Exists(fileLocation))
            {
                // With no file, the defaults are RGB (0, 59, 186) for the main color, white for
                // the background, and fill on.
                return (
                    curColor: new Color(0X00, 0X3B, 0xBA),
                    backgroundColor: new Color(0xFF, 0xFF, 0xFF),
                    hasFill: true
                    );
            }
            else
            {
                using (var sr = new System.IO.StreamReader(fileLocation))
                {
                    // Each key line must look like "[Key]=number". A line with no '=' throws at
                    // Split(...)[1], and an unparsable number skips the rest of that line's
                    // checks.
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (line.StartsWith("[CurrentColor]"))
                        {
                            var s = line.Split('=')[1] ;

                            var dec = int.TryParse(s, out var num);
                            if (!dec) continue;
                            firstColor = ConvertFromDecimal(num);
                        }

                        if (line.StartsWith("[CurrentBkgColor]"))
                        {
                            var s = line.Split('=')[1] ;
                            var dec = int.TryParse(s, out var num);
                            if (!dec) continue;
                            backgroundColor = ConvertFromDecimal(num);
                        }

                        if (line.StartsWith("[CurrentBkgColored]"))
                        {
                            var s = line.Split('=')[1] ;
                            var dec = int.TryParse(s, out var num);
                            if (!dec) continue;
                            // Only the value 1 turns fill on; any other integer turns it off.
                            hasFill = num == 1;
                        }

                        // Returns as soon as all three values are found, so any later lines in the
                        // file are not read.
                        if (firstColor != null && hasFill.HasValue && backgroundColor != null)
                        {
                            return (firstColor, backgroundColor, hasFill.Value);
                        }
                    }

                    // Each value missing after the whole file is read falls back on its own to the
                    // same default used when the file is absent.
                    var rs1 = firstColor ?? new Color(0X00, 0X3B, 0xBA);
                    var rs2 = backgroundColor ?? new Color(0xFF, 0xFF, 0xFF);
                    var rs3 = hasFill ?? true;

                    return (rs1, rs2, rs3);
                }
            }
        }

        private static Color ConvertFromDecimal(int num)
        {
            // first byte
            var red = num % 256;
            // The integer packs red in the lowest byte, then green, then blue. For example,
            // 12204800 gives red 0, green 59 and blue 186.
            var green = ( num / 256 ) % 256;
            var blue = ( num / 65536 ) % 256;
            var result = new Color((byte)red, (byte)green, (byte)blue);
            return result;
        }
    }
}
