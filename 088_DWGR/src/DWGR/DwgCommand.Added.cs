using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using prjDWGRCSConnector;

namespace DWGR
{
    public partial class DwgCommand
    {
        /// <summary>
        /// The blocks placed in an imported or linked drawing: one per block instance of the drawing's
        /// geometry, named and identified by its block through the connector of the host's version,
        /// with its extents in the drawing (placed in the model by the import's transform), its
        /// insertion point, centre and turn. When the drawing's file is at hand, the attributes read
        /// from it are matched to the blocks by position. Null for a drawing that is no DWG or DXF.
        /// </summary>
        public static List<clBlocks> GetBlocks(Document doc, UIApplication app, ElementId LinkId)
        {
            var import = (ImportInstance)doc.GetElement(LinkId);
            Element type = doc.GetElement(import.GetTypeId());
            string path = type != null && type.IsExternalFileReference()
                ? ModelPathUtils.ConvertModelPathToUserVisiblePath(type.GetExternalFileReference().GetAbsolutePath())
                : string.Empty;
            string extension = Path.GetExtension(path.Length > 0 ? path : type?.Name ?? string.Empty).ToLowerInvariant();
            IsDWGFormat = extension == ".dwg" || extension == ".dxf";
            IsDWGExists = IsDWGFormat && File.Exists(path);
            if (!IsDWGFormat)
                return null;

            var connector = new DWGRCSConnector(doc);
            var blocks = new List<clBlocks>();
            foreach (GeometryInstance drawing in import.get_Geometry(new Options()).OfType<GeometryInstance>())
            {
                foreach (GeometryInstance placed in drawing.GetSymbolGeometry().OfType<GeometryInstance>())
                {
                    List<XYZ> points = placed.GetInstanceGeometry().OfType<Curve>().SelectMany(c => c.Tessellate()).ToList();
                    if (points.Count == 0)
                        continue;
                    var block = new clBlocks
                    {
                        Name = connector.GeometryInstanceSymbolName(placed),
                        UniqID = connector.GeometryInstanceSymbolUniqueId(placed),
                        DwgImport = import,
                        AcadAttributes = new List<clAcadAttribute>(),
                        Origin = drawing.Transform.OfPoint(placed.Transform.Origin),
                        Rotation = XYZ.BasisX.AngleOnPlaneTo(placed.Transform.BasisX, XYZ.BasisZ),
                        BoundingBox = new BoundingBoxXYZ
                        {
                            Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                            Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z)),
                            Transform = drawing.Transform,
                        },
                    };
                    block.Center = drawing.Transform.OfPoint((block.BoundingBox.Min + block.BoundingBox.Max) / 2);
                    block.SetBoundingBox(doc, block.BoundingBox);
                    blocks.Add(block);
                }
            }

            if (IsDWGExists)
                blocks = BlockUtils.MapBlocksttributesByCoords(blocks, clDxfParser.GetAcadEnteties(path));
            return blocks;
        }
    }
}
