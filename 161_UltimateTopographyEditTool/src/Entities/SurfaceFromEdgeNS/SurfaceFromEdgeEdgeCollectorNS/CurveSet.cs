/*
 * Holds a group of highlightable curves, flagged as contours or not, and answers proximity queries
 * over them. Each curve is wrapped in a HighlightedCurve, which owns its own direct shape and topo
 * points. Unhighlight first collects and deletes every curve's topo points through the injected
 * deleter, then deletes the curves' direct-shape elements that still exist in the document.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeEdgeCollectorNS
{
    internal class CurveSet
    {
        private IList<HighlightedCurve> _highlightedCurves;
        public IList<HighlightedCurve> HighlightedCurves => _highlightedCurves;

        private readonly ITopoPointsDeleter _topoPointsDeleter;

        public bool IsEmpty()
        {
            // True when the set holds no curves; GetNearest and GetMinimalDistance throw on an
            // empty set, so check this first.
            return _highlightedCurves.Any() is false;
        }

        public bool IsCountours { get; }

        public CurveSet(IList<HighlightedCurve> highlightedCurvse, bool isContours)
        {
            _highlightedCurves = highlightedCurvse;
            IsCountours = isContours;
            _topoPointsDeleter = IoCContainer.ResolveMain<ITopoPointsDeleter>();
        }

        public CurveSet(IList<Curve> curves, bool isContours = false)
            : this(curves.Select(s => new HighlightedCurve(s)).ToList(), isContours)
        {
        }

        public bool IsHighlighted()
        {
            // An empty set counts as highlighted, because All returns true for no elements.
            return _highlightedCurves.All(x => x.IsHighlighted);
        }

        public IList<GeometryObject> GetAllCurves => _highlightedCurves.Select(s => s.Curve).Cast<GeometryObject>().ToList();

        public HighlightedCurve GetNearest(XYZ point)
        {
            // Returns the curve with the smallest distance to the point; LINQ First throws if the
            // set is empty.
            return _highlightedCurves.OrderBy(x => x.DistanceTo(point)).First();
        }

        public CurveSet CreateTransformed(Transform transform)
        {
            // The copies start unhighlighted, with no direct shape or topo points, and the contour
            // flag is kept.
            return new CurveSet(_highlightedCurves.Select(s => s.CreateTransformed(transform)).ToList(), IsCountours);
        }

        public double GetMinimalDistance(XYZ point)
        {
            // LINQ Min throws on an empty set.
            return _highlightedCurves.Min(x => x.DistanceTo(point));
        }

        public void Unhighlight(Document doc)
        {
            // ToList forces each curve to hand over and clear its points, and drop its highlighted
            // flag, before anything is deleted.
            var points = _highlightedCurves.SelectMany(s => s.GetTopoPointsToDelete()).ToList();
            _topoPointsDeleter.Delete(doc, points);
            // Ids that are invalid, already deleted or no longer valid objects are filtered out,
            // so doc.Delete only gets live elements.
            var mainIds = _highlightedCurves.Select(s => s.GetMainCurveId).Where(x => IsValidId(doc, x)).ToList();
            if (mainIds.Any()) doc.Delete(mainIds);
        }

        private bool IsValidId(Document doc, ElementId elementId)
        {
            if (elementId is null) return false;
            if (elementId.Equals(ElementId.InvalidElementId)) return false;
            var element = doc.GetElement(elementId);
            if (element == null) return false;
            return element.IsValidObject;
        }
    }
}
