// Stand-in for the host (Revit API): builds a solid or shell face by face; each face is made planar from its loop of coedges.
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public class BRepBuilder : System.IDisposable
    {
        private readonly List<Curve> _edges = new List<Curve>();
        private readonly List<List<Curve>> _loops = new List<List<Curve>>();
        private readonly Dictionary<int, List<int>> _faceLoops = new Dictionary<int, List<int>>();
        private Solid _result;

        public BRepBuilder(BRepType bRepType)
        {
        }

        public BRepBuilderGeometryId AddCoEdge(BRepBuilderGeometryId loopId, BRepBuilderGeometryId edgeId, bool bCoEdgeIsReversed)
        {
            Curve curve = _edges[edgeId.Id];
            _loops[loopId.Id].Add(bCoEdgeIsReversed ? curve.CreateReversed() : curve);
            return new BRepBuilderGeometryId(_loops[loopId.Id].Count - 1);
        }

        public BRepBuilderGeometryId AddEdge(BRepBuilderEdgeGeometry edgeGeometry)
        {
            _edges.Add(edgeGeometry.Curve);
            return new BRepBuilderGeometryId(_edges.Count - 1);
        }

        public BRepBuilderGeometryId AddFace(BRepBuilderSurfaceGeometry surfaceGeometry, bool bFaceIsReversed)
        {
            _faceLoops[_faceLoops.Count] = new List<int>();
            return new BRepBuilderGeometryId(_faceLoops.Count - 1);
        }

        public void Dispose() { }

        public BRepBuilderGeometryId AddLoop(BRepBuilderGeometryId faceId)
        {
            _loops.Add(new List<Curve>());
            _faceLoops[faceId.Id].Add(_loops.Count - 1);
            return new BRepBuilderGeometryId(_loops.Count - 1);
        }

        /// <summary>Makes the faces; fails when a loop's coedges do not join end to start.</summary>
        public BRepBuilderOutcome Finish()
        {
            var faces = new List<Face>();
            foreach (var loopIds in _faceLoops.Values)
            {
                var loops = new List<CurveLoop>();
                foreach (int id in loopIds)
                {
                    var curves = _loops[id];
                    for (int i = 0; i < curves.Count; i++)
                        if (!curves[i].GetEndPoint(1).IsAlmostEqualTo(curves[(i + 1) % curves.Count].GetEndPoint(0), 1e-6))
                            return BRepBuilderOutcome.Failure;
                    loops.Add(CurveLoop.Create(curves));
                }
                faces.Add(new PlanarFace(loops));
            }
            _result = new Solid(faces);
            return BRepBuilderOutcome.Success;
        }

        public void FinishFace(BRepBuilderGeometryId faceId)
        {
        }

        public void FinishLoop(BRepBuilderGeometryId loopId)
        {
        }

        public Solid GetResult() => _result;

        public bool IsResultAvailable() => _result != null;

        /// <summary>Stand-in only: the material of each face, by face id.</summary>
        internal Dictionary<int, ElementId> FaceMaterialIds { get; } = new Dictionary<int, ElementId>();

        public void SetAllowShortEdges()
        {
        }

        public void SetFaceMaterialId(BRepBuilderGeometryId faceId, ElementId materialId) => FaceMaterialIds[faceId.Id] = materialId;
    }
}
