/*
 * Wraps one Revit curve and computes its sample points once, at construction. Highlight sets the
 * curve's line style, creates a direct shape for it, records that element in the mark storage, and
 * then builds topo points from the sample points raised by an offset and highlights each one.
 * Later calls can rebuild the topo points with a new offset. ResetAndGetCurrentTopoPoints or
 * GetTopoPointsToDelete hands the current list to the caller and leaves the curve with an empty
 * one. The direct-shape id stays available through GetMainCurveId.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeEdgeCollectorNS
{
    internal class HighlightedCurve
    {
        private readonly Document _doc;
        /// <summary>
        /// Stays InvalidElementId until Highlight creates the direct shape.
        /// </summary>
        private ElementId _dirShapeId;
        public bool IsHighlighted { get; private set; }
        public Curve Curve { get; }
        /// <summary>
        /// Sample points computed once from the untransformed curve; every rebuild of the topo
        /// points starts from them.
        /// </summary>
        private readonly IList<XYZ> _iniPoints;
        private IList<ITopoPoint> _topoPoints;
        private readonly ITopoPointsFactory _topoPointsFactory;

        public HighlightedCurve(Curve curve)
        {
            // The document comes from the direct-shape creator, so topo points and shapes are made
            // in the same document.
            _doc = IoCContainer.DirectShapeCreator.GetDoc();
            _dirShapeId = ElementId.InvalidElementId;
            Curve = curve;
            _topoPointsFactory = IoCContainer.ResolveMain<ITopoPointsFactory>();
            _topoPoints = new List<ITopoPoint>();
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
            IoCContainer.InterfaceManager.SetLineStyle(Curve, InnerLineStyle.Highlighted);
            IsHighlighted = IsValid();
            _dirShapeId = IoCContainer.DirectShapeCreator.Create(new List<GeometryObject> { Curve });
            // Registers the newly created direct-shape element with the surface-from-edge mark
            // storage.
            IoCContainer.SurfaceFromEdgeMarkStorage.Set(_doc.GetElement(_dirShapeId));
            RecreateNewTopoPointsAndHighlight(offset);
        }

        private void HighlightTopoPoints()
        {
            foreach (var point in _topoPoints)
            {
                point.Highlight();
            }
        }

        public void RecreateNewTopoPointsAndHighlight(double offset)
        {
            // The old list is dropped, not deleted; a caller that needs those points removed must
            // take them first with ResetAndGetCurrentTopoPoints.
            _topoPoints = CreateNewTopoPoints(offset);
            HighlightTopoPoints();
        }

        private IList<ITopoPoint> CreateNewTopoPoints(double offset)
        {
            // Shifts along Z only; an offset of 2 maps (x, y, z) to (x, y, z + 2).
            var transform = Transform.CreateTranslation(XYZ.BasisZ * offset);
            return _iniPoints.Select(transform.OfPoint).Select(s => _topoPointsFactory.GetTopoPoint(_doc, s, true)).ToList();
        }

        public List<ITopoPoint> ResetAndGetCurrentTopoPoints()
        {
            // The caller receives a copy, so clearing the field does not empty the returned list.
            var points = _topoPoints.ToList();
            _topoPoints = new List<ITopoPoint>();
            return points;
        }

        private IList<XYZ> GetPointsFromCurve(Curve curve)
        {
            if (curve is Line line) return TessellateLine(line);
            return curve.Tessellate();
        }

        private IList<XYZ> TessellateLine(Line line)
        {
            var length = line.Length;
            if (length < ToolConstants.MinimalLineLengthToTessellate )
            {
                // Short lines are sampled at parameters 0, 0.1 up to 0.9, and the end point is
                // added, giving 11 evenly spaced points.
                var points = Enumerable.Range(0, 10).Select(s => line.Evaluate((double)s / 10, true)).ToList();
                points.Add(line.GetEndPoint(1));
                return points;
            }
            return line.Tessellate();
        }

        public IList<ITopoPoint> GetTopoPointsToDelete()
        {
            // Clears the flag together with the point list; the direct-shape id is kept, so
            // CurveSet can still delete it.
            IsHighlighted = false;
            return ResetAndGetCurrentTopoPoints();
        }
        public ElementId GetMainCurveId => _dirShapeId;

        private bool IsValid()
        {
            // Counts as valid only when the id is set, resolves to an element, and that element is
            // still a valid object.
            if (!_dirShapeId.Equals(ElementId.InvalidElementId) && _doc.GetElement(_dirShapeId) != null)
                return _doc.GetElement(_dirShapeId).IsValidObject;
            return false;
        }

        public IList<ITopoPoint> GetTopoPoints => _topoPoints;
    }
}
