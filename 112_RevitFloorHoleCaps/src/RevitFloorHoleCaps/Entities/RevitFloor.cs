/*
 * Wraps a floor-like host element for the cap logic. The constructor reads the element's top faces
 * once and keeps the edges that appear only once among them as outline curves. FindBoundaries
 * chains those curves into loops and drops any loop Revit rejects. It then rebuilds each remaining
 * loop as straight segments through de-duplicated sample points. The sketch comes from the
 * injected factory, and the Transform property is applied to the box that GetBoundingBox returns.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RevitFloorHoleCaps.Entities.Sketches;
using RevitFloorHoleCaps.Entities.XYZComparerNS;

namespace RevitFloorHoleCaps.Entities
{
    public class RevitFloor : IFloor
    {
        private readonly HostObject _hostObject;
        private readonly IFloorSketchFactory _floorSketchFactory;
        /// <summary>
        /// Computed once in the constructor, so later changes to the host's geometry are not
        /// reflected in FindBoundaries.
        /// </summary>
        private readonly IList<Curve> _floorCurveLoopOfOutlineContour;
        private Transform _transform;

        public RevitFloor(HostObject hostObject, IFloorSketchFactory floorSketchFactory)
        {
            _hostObject = hostObject;
            _floorSketchFactory = floorSketchFactory;
            _floorCurveLoopOfOutlineContour = GetCurveLoopOfOutlineContour(hostObject);
            // Starts as identity, so GetBoundingBox returns an untransformed box until a caller
            // sets Transform.
            Transform = Transform.Identity;
        }

        // Нужно получить Curve Loop для верхней грани конструкции.
        // В нашем случае это верхняя грань для пола.
        private IList<Curve> GetCurveLoopOfOutlineContour(HostObject hostObject)
        {
            // Edges from all top faces are grouped using the Edge objects' own equality, and only
            // groups of size one survive before being turned into curves.
            return HostObjectUtils.GetTopFaces(hostObject)
                .Select(hostObject.GetGeometryObjectFromReference)
                .OfType<Face>()
                .ToList()
                .SelectMany(face => face.EdgeLoops.Cast<EdgeArray>())
                .SelectMany(edgeArray => edgeArray.Cast<Edge>())
                .ToList()
                .GroupBy(edge => edge)
                .Where(group => @group.Count() == 1)
                .Select(group => group.Key.AsCurve())
                .ToList();
        }

        public ElementId Id => _hostObject.Id;
        public Element Element => _hostObject;

        public Transform Transform
        {
            get => _transform;
            set => _transform = value;
        }

        public Boundaries FindBoundaries()
        {
            return new Boundaries(GetCurveLoops());
        }

        public IFloorSketch GetSketch()
        {
            return _floorSketchFactory.Create(_hostObject);
        }

        public Level GetLevel()
        {
            return (Level)_hostObject.Document.GetElement(_hostObject.LevelId);
        }

        public BoundingBoxXYZ GetBoundingBox()
        {
            // Passing null asks Revit for the model bounding box rather than one for a particular
            // view.
            BoundingBoxXYZ boundingBox = _hostObject.get_BoundingBox(null);
            boundingBox.Transform = Transform;

            return boundingBox;
        }

        private IEnumerable<CurveLoop> GetCurveLoops()
        {
            return GetCurveLoops(_floorCurveLoopOfOutlineContour).ToList();
        }

        private IEnumerable<CurveLoop> GetCurveLoops(IList<Curve> floorBottomOutlineCurves)
        {
            // Each chained curve list becomes a loop. Lists that CurveLoop.Create rejects come
            // back null and are dropped, and rebuilt loops with no curves are dropped as well.
            return  GeometryHelpers.ChainCurves(floorBottomOutlineCurves)
                        .Select(GetCurveLoop)
                        .Where(x => x != null)
                        .Select(CreateCurveLoop)
                        .Where(curveLoop => curveLoop.Any())
                ;
        }

        private CurveLoop CreateCurveLoop(CurveLoop original)
        {
            IList<XYZ> originalXyzList = original
                .Select(GetTessellatePoints)
                .SelectMany(points => points)
                .Select(xyz => xyz)
                .ToList();

            // Sample points closer together than the given tolerance are merged before lines are
            // built between consecutive vertices.
            IList<XYZ> verticesList = new RTreeXYZComparer().InitialiseAndDistinct(originalXyzList, 0.0032808398950131233, true);

            List<Curve> curves = new List<Curve>();

            for (int i = 0; i < verticesList.Count; i++)
            {
                XYZ start = verticesList[i];
                // The last vertex links back to the first to close the loop: with 4 vertices, i =
                // 3 gives increment 0, making the final segment v3 to v0.
                int increment = (i == verticesList.Count - 1) ? 0 : i + 1;
                XYZ end = verticesList[increment];
                curves.Add(Line.CreateBound(start, end));
            }

            return CurveLoop.Create(curves);
        }

        private CurveLoop GetCurveLoop(IList<Curve> curves)
        {
            try
            {
                // Any exception from Revit is turned into null, which the caller filters out.
                return CurveLoop.Create(curves);
            }
            catch
            {
                return null;
            }
        }

        private List<XYZ> GetTessellatePoints(Curve curve)
        {
            // Lines are sampled at normalized parameters 0, 0.5 and 1, so each line contributes
            // its start, midpoint and end; other curves use Revit's tessellation.
            return curve is Line ? new List<double> {0.0, 0.5, 1.0}.Select(div => curve.Evaluate(div, true)).ToList() : curve.Tessellate().ToList();
        }
    }
}
