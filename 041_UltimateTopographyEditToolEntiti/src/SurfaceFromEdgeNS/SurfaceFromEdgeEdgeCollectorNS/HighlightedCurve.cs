/*
 * Wraps one curve and manages its temporary marking: sample points taken once from the curve,
 * topography points created from them at a vertical offset, and a marker direct shape carrying a
 * stored mark. Highlight restyles the curve, rebuilds and highlights the topo points, then creates
 * the marker shape. GetTopoPointsToDelete hands the points to the caller and clears the flag,
 * leaving the actual deletion to the caller. The document comes from the direct shape creator, and
 * the marker id stays invalid until Highlight runs.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.DirectShapeWorker;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.IoC;
namespace UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeEdgeCollectorNS
{
    internal class HighlightedCurve
    {
        private readonly Document _doc;
        /// <summary>
        /// Holds InvalidElementId until Highlight runs and keeps the last shape id afterwards, even
        /// when the points are handed off.
        /// </summary>
        private ElementId _dirShapeId;
        /// <summary>
        /// The samples are taken once, and transforming the curve builds a new instance with its
        /// own samples.
        /// </summary>
        private readonly IList<XYZ> _iniPoints;
        private IList<ITopoPoint> _topoPoints;
        private readonly ITopoPointsFactory _topoPointsFactory;
        public bool IsHighlighted { get; private set; }
        public Curve Curve { get; }
        public HighlightedCurve(Curve curve)
        {
            _doc = IoCContainer.DirectShapeCreator.GetDoc();
            _dirShapeId = ElementId.InvalidElementId;
            _topoPoints = new List<ITopoPoint>();
            _topoPointsFactory = IoCContainer.ResolveMain<ITopoPointsFactory>();
            Curve = curve;
            _iniPoints = GetPointsFromCurve(Curve);
        }

        public double DistanceTo(XYZ point)
        {
            return Curve.Distance(point);
        }

        public HighlightedCurve CreateTransformed(Transform transform)
        {
            return new HighlightedCurve(Curve.CreateTransformed(transform));
        }

        public void Highlight(double offset)
        {
            IoCContainer.InterfaceManager.SetLineStyle(Curve, InnerLineStyle.Thin);
            // IsValid checks the shape id stored before this call, so on a first call the flag
            // comes out false.
            IsHighlighted = IsValid();
            RecreateNewTopoPointsAndHighlight(offset);
            // The new marker shape is made first, so the mark goes on the shape just created.
            _dirShapeId = IoCContainer.DirectShapeCreator.Create(new List<GeometryObject> {Curve});
            IoCContainer.SurfaceFromEdgeMarkStorage.Set(_doc.GetElement(_dirShapeId));
        }

        private void HighlightTopoPoints()
        {
            foreach (var topoPoint in _topoPoints)
            {
                topoPoint.Highlight();
            }
        }

        public void RecreateNewTopoPointsAndHighlight(double offset)
        {
            _topoPoints = CreateNewTopoPoints(offset);
            HighlightTopoPoints();
        }

        private IList<ITopoPoint> CreateNewTopoPoints(double offset)
        {
            // For example, an offset of 2 moves a sample at (1,1,0) to (1,1,2).
            var transform = Transform.CreateTranslation(XYZ.BasisZ * offset);
            return _iniPoints.Select(transform.OfPoint).Select(s=>_topoPointsFactory.GetTopoPoint(_doc,s,true)).ToList();
        }

        public List<ITopoPoint> ResetAndGetCurrentTopoPoints()
        {
            // The old points are copied out before the field is replaced, so the caller keeps them
            // while this object starts with an empty list.
            var current = _topoPoints.ToList();
            _topoPoints = new List<ITopoPoint>();
            return current;
        }

        private IList<XYZ> GetPointsFromCurve(Curve curve)
        {
            // Lines get their own evenly spaced samples, and every other curve uses its own
            // tessellation.
            if (curve is Line line)
            {
                return TessellateLine(line);
            }

            return curve.Tessellate();
        }

        private IList<XYZ> TessellateLine(Line line)
        {
            const double precision = 1E-06;
            // Lines shorter than 1e-6 fall back to the line's own tessellation.
            if (line.Length < precision)
            {
                return line.Tessellate();
            }
            // Normalized parameters run from 0 to 0.8 in steps of 0.1, and the end point is added
            // last. A 10-unit line gives samples at 0, 1, … 8 and 10, ten points in all.
            var list =  Enumerable.Range(0,9).Select(s=>line.Evaluate(s*0.1,true)).ToList();
            list.Add(line.GetEndPoint(1));
            return list;
        }
        public IList<ITopoPoint> GetTopoPointsToDelete()
        {
            IsHighlighted = false;
            return ResetAndGetCurrentTopoPoints();
        }
        public ElementId GetMainCurveId => _dirShapeId;

        private bool IsValid()
        {
            // Both checks are needed because a deleted or never-set id has no element to ask for
            // validity.
            if (_dirShapeId.Equals(ElementId.InvalidElementId) == false && _doc.GetElement(_dirShapeId) != null)
            {
                return _doc.GetElement(_dirShapeId).IsValidObject;
            }
            return false;
        }
        public IList<ITopoPoint> GetTopoPoints => _topoPoints;
    }
}
