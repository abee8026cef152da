/*
 * Wraps a Revit toposolid and works out which edges of its view-facing planar faces lie on its top
 * surface. The constructor resolves the host's top faces and indexes them in an R-tree by bounding
 * rectangle. GetTopLoops then takes solid faces whose normal matches the view direction and keeps,
 * from each edge loop, only the curves IsLieOnTop accepts. Loops left with no curves are dropped.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;

using TestExtractingScetchLines.Common.RectangleCreatorNS;

namespace TestExtractingScetchLines.Common.TopoElementNS
{
    public class ToposolidElement : TopoElement
    {
        private readonly Autodesk.Revit.DB.Toposolid _toposolid;
        private readonly RTree.RTree<Face> _topFaceTree;

        public ToposolidElement(Autodesk.Revit.DB.Toposolid toposolid)
        {
            _toposolid = toposolid;
            var topFaces = CreteTopFacesTree(toposolid);
            _topFaceTree = new RectangleCreator(0.01f).GetTree(topFaces);
        }

        private IList<Face> CreteTopFacesTree(Autodesk.Revit.DB.Toposolid toposolid)
        {
            // Top-face references that do not resolve to a Face are filtered out.
            return HostObjectUtils.
                GetTopFaces(toposolid).
                Select(toposolid.GetGeometryObjectFromReference).
                Where(x => x is Face).
                Cast<Face>().
                ToList();
        }

        public override Element GetElement()
        {
            return _toposolid;
        }

        public override List<List<Curve>> GetTopLoops(Options opt)
        {
            var geo = _toposolid.get_Geometry(opt);
            var geometryObjects = geo.
                Where(x => x is Solid).
                Cast<Solid>().
                SelectMany(s => s.Faces.Cast<Face>());

            var faces = geometryObjects.Where(x => x is PlanarFace).
                Cast<PlanarFace>().
                Where(x => x.FaceNormal.IsAlmostEqualTo(opt.View.ViewDirection));

            var result = faces.
                SelectMany(s => s.GetEdgesAsCurveLoops()).
                ToList().
                Select(GetTopCurves).
                Where(x => x.Any()).
                ToList();

            return result;
        }

        private List<Curve> GetTopCurves(CurveLoop curveLoop)
        {
            return curveLoop.Where(IsLieOnTop).ToList();
        }

        private bool IsLieOnTop(Curve curve)
        {
            var rectangle = new RectangleCreator(0.01f).GetRectangle(curve);
            var tesselation = curve.Tessellate();
            // The tree query narrows the candidates to top faces whose rectangles overlap the
            // curve's rectangle.
            var facesToCheck = _topFaceTree.Intersects(rectangle).ToList();

            var result = tesselation.
                Where(x => facesToCheck.Any(face =>
                {
                    var projectResult = face.Project(x);
                    if (projectResult == null)
                    {
                        return false;
                    }

                    // A point matches when its projection onto a candidate face lies within 1 unit
                    // of it.
                    return projectResult.XYZPoint.DistanceTo(x) < 1;
                })).
                Take(2).
                Count() == 2;
            return result;
        }
    }
}
