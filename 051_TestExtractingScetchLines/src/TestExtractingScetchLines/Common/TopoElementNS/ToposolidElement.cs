using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using RTree;

namespace TestExtractingScetchLines.Common.TopoElementNS
{
    public class ToposolidElement : TopoElement
    {
        private readonly Toposolid topoElement;

        // toposolid의 top face들을 모아 두고 검증
        private readonly RTree<Face> topFaceTree;

        /// <summary>
        /// Top faces are indexed once here, so later geometry edits to the toposolid need a new
        /// wrapper.
        /// </summary>
        public ToposolidElement(Toposolid toposolid)
        {
            this.topoElement = toposolid;
            IList<Face> faces = GetTopFaces(toposolid);

            // RTreeBuilder를 생성하며 인자로 공차 값 지정
            this.topFaceTree = new RTreeBuilder(0.01f).CreateTree(faces);
        }

        private IList<Face> GetTopFaces(Toposolid toposolid)
        {
            return HostObjectUtils.GetTopFaces(toposolid)
                .Select(toposolid.GetGeometryObjectFromReference)
                .Where(go => go is Face)
                .Cast<Face>()
                .ToList();
        }

        public override Element GetElement() => topoElement;

        /// <summary>
        /// Horizontal planar faces include the bottom, so edges are kept only if they lie on an
        /// indexed top face.
        /// </summary>
        public override List<List<Curve>> GetTopLoops(Options opt)
        {
            // toposolid의 상단면
            return topoElement.get_Geometry(opt)
                .Where(go => go is Solid)
                .Cast<Solid>()
                .SelectMany(sol => sol.Faces.Cast<Face>().Where(face => face is PlanarFace))
                .Cast<PlanarFace>()
                .Where(face => face.GetFaceNormal().IsZAxis())
                .SelectMany(f => f.GetEdgesAsCurveLoops())
                .Select(toLoop)
                .Where(loop => loop.Count > 0)
                .ToList();
        }

        private List<Curve> toLoop(CurveLoop l)
        {
            return l.Where(IsLineInFaceTree).ToList();
        }

        // Curve의 점들이 face에 포함되는지 검증
        private bool IsLineInFaceTree(Curve curve)
        {
            // curve의 각 점이 face에 포함되는지 확인
            // 두 점 이상 포함되면 true, 그렇지 않으면 false
            RTree.Rectangle bb = new RTreeBuilder(0.01f).ToRectangle(curve);
            // The 0.01 box tolerance only narrows candidates; the distance test below decides.
            var intersectedFaces = topFaceTree.Intersects(bb).ToList();

            return curve.Tessellate()
                .Where(p =>
                        intersectedFaces.Any(face =>
                        face.Project(p) != null &&                              // Project Method는 해당 Vertex ~ 가장 가까운 점 거리를 반환함
                        face.Project(p).Distance <= 0.001                       // 이 값을 우리가 원하는 허용공차 값으로 검증(별도로 지정한 Tolerance)
                        )).Take(2).Count() == 2;
        }

    }
}
