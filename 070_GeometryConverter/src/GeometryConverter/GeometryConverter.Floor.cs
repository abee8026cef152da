using Autodesk.Revit.DB;
using GeometryConverter.Geometry;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace GeometryConverter
{
    public partial class GeometryConverter
    {
        /// <summary>
        /// A floor on the level from the geometry's profile (largest loop first), its top at the
        /// solid's highest point. A sheet (a mesh, or a solid of one face) also gets its points
        /// drawn on the slab, one progress step each. Null when nothing is recognised or the floor
        /// fails.
        /// </summary>
        public Floor TryCreateFloor(FloorType floorType, Level level, ProgressBar progressbar)
        {
            Floor floor = null;
            var mesh = _geometryObject as Mesh;
            var profile = GetProfile(level);
            if (profile is null || profile.Any() is false) return floor;

            // GetProfile has turned a mesh into a solid where it could.
            var solid = _geometryObject as Solid;
            var sheetVertices = mesh?.Vertices.ToList() ?? new List<XYZ>();
            if (solid?.Faces.Cast<Face>().Count() == 1)
                sheetVertices = solid.Faces.Cast<Face>().First().Triangulate().Vertices.ToList();

            try
            {
                using (Transaction t = new Transaction(_doc))
                {
                    t.Start("Create floor");
                    floor = Floor.Create(_doc, profile, floorType.Id, level.Id);
                    if (solid != null)
                        floor.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM)?.Set(GetOffsetFromLevel(solid, level));
                    if (sheetVertices.Any())
                    {
                        _doc.Regenerate();
                        progressbar.Maximum += Extensions.DistinctXYZ(sheetVertices, _roundValue).Count;
                        CreateFloorBySheetSolid(floor, sheetVertices, progressbar);
                    }
                    t.Commit();
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                floor = null;
            }
            return floor;
        }

        /// <summary>
        /// A solid is flat when every face is a horizontal plane (a sheet): its profile is then the
        /// union of its faces' loops. Any other solid gives an empty list.
        /// </summary>
        private List<CurveLoop> IsFlatSolid(Solid solid)
        {
            var faces = solid.Faces.Cast<Face>().ToList();
            var isFlat = faces.Any() && faces.All(x => x is PlanarFace planar && Math.Round(Math.Abs(planar.FaceNormal.Z), _roundValue).Equals(1.0));
            return isFlat ? CurveFunctions.UnionCurveLoops(faces.SelectMany(x => x.GetEdgesAsCurveLoops()).ToList()) : new List<CurveLoop>();
        }
    }
}
