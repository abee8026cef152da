/*
 * Groups curves, each wrapped in a HighlightedCurve, and answers set-level questions: whether the
 * set is empty, whether every member is highlighted, and which member lies nearest a point.
 * Unhighlight undoes the marking in two steps. First it collects the temporary topography points
 * of all members and deletes them through the resolved points deleter. Then it deletes the marker
 * shapes whose ids still resolve to valid elements. The contour flag is only carried along,
 * including into transformed copies.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.IoC;
namespace UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeEdgeCollectorNS
{
    internal class CurveSet
    {
        /// <summary>
        /// The first constructor keeps the list as passed, while the second builds a new one.
        /// </summary>
        private IList<HighlightedCurve> _highlightedCurves;
        private readonly ITopoPointsDeleter _topoPointsDeleter;
        public IList<HighlightedCurve> HighlightedCurves => _highlightedCurves;

        public bool IsEmpty()
        {
            // GetNearest and GetMinimalDistance need this to be false, because First and Min throw
            // on an empty sequence.
            return _highlightedCurves.Any() == false;
        }
        public bool IsCountours { get; }

        public CurveSet(IList<HighlightedCurve> highlightedCurvse, bool isContours)
        {
            _highlightedCurves = highlightedCurvse;
            _topoPointsDeleter = IoCContainer.ResolveMain<ITopoPointsDeleter>();
            IsCountours = isContours;
        }
        
        
        /// <summary>
        /// This constructor wraps each plain curve in a new HighlightedCurve and resolves the
        /// points deleter like the other constructor.
        /// </summary>
        public CurveSet(IList<Curve> curves,bool isContours)
        {
            _highlightedCurves = curves.Select(s => new HighlightedCurve(s)).ToList();
            _topoPointsDeleter = IoCContainer.ResolveMain<ITopoPointsDeleter>();
            IsCountours = isContours;
        }

        public bool IsHighlighted()
        {
            // All returns true for an empty sequence, so an empty set counts as highlighted.
            return _highlightedCurves.All(x => x.IsHighlighted);
        }

        public IList<GeometryObject> GetAllCurves => _highlightedCurves.Select(s => s.Curve).Cast<GeometryObject>().ToList();

        public HighlightedCurve GetNearest(XYZ point)
        {
            return _highlightedCurves.OrderBy(x => x.DistanceTo(point)).First();
        }

        public CurveSet CreateTransformed(Transform transform)
        {
            // The copies are new HighlightedCurve objects with no topo points and an invalid
            // marker id, so they start unhighlighted.
            return new CurveSet(_highlightedCurves.Select(s => s.CreateTransformed(transform)).ToList(),IsCountours);
        }

        public double GetMinimalDistance(XYZ point)
        {
            return _highlightedCurves.Min(x => x.DistanceTo(point));
        }

        public void Unhighlight(Document doc)
        {
            // GetTopoPointsToDelete also clears each member's flag and point list, so a repeated
            // call deletes no points.
            var topoPointsToDelete = _highlightedCurves.SelectMany(s => s.GetTopoPointsToDelete()).ToList();
            _topoPointsDeleter.Delete(doc,topoPointsToDelete);
            
            // Marker ids are never cleared here, so a second call depends on this filter to drop
            // ids that were never set or whose elements are already gone.
            var elementsToDelete = _highlightedCurves.Select(s =>s.GetMainCurveId).Where(x => IsValidId(doc, x)).ToList();
            // Delete is skipped when no marker shape survives the filter.
            if (elementsToDelete.Any())
            {
                doc.Delete(elementsToDelete);
            }
        }

        /// <summary>
        /// Rejects, in order, a null id, the invalid sentinel, an id with no element, and an
        /// element that is no longer valid.
        /// </summary>
        private bool IsValidId(Document doc, ElementId elementId)
        {
            if (elementId is null)
            {
                return false;
            }
            if (elementId.Equals(ElementId.InvalidElementId))
            {
                return false;
            }

            var element = doc.GetElement(elementId);
            if (element is null)
            {
                return false;
            }

            return element.IsValidObject;
        }
    }
}
