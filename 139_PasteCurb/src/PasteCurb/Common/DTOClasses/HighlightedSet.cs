/*
 * Wraps one host element's boundary loops, found by EdgeCollector, as HighlightedLoop objects that
 * all carry the host's id. The set reports whether any loop is highlighted, picks the loop closest
 * to a point and flattens the highlighted curves with parts from every loop.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PasteCurb.Common.EdgeCollectorNS;

namespace PasteCurb.Common.DTOClasses
{
    public class HighlightedSet
    {
        private IList<HighlightedLoop> _highlightedLoops;
        private readonly ElementId _hostId;
        private readonly bool _isValid;

        public HighlightedSet(Element elem)
        {
            _hostId = elem.Id;
            var edgeCollector = new EdgeCollector(elem);
            _isValid = edgeCollector.IsValid;
            _highlightedLoops = edgeCollector.Loops
                .Select(list => new HighlightedLoop(list, HostId)).ToList();
        }

        public ElementId HostId => _hostId;

        public bool IsAnyHighlighted => _highlightedLoops.Any(set => set.IsAnyHighlighted);

        public bool IsValid => _isValid;

        public HighlightedLoop GetNearestLoop(XYZ point)
        {
            // Loops are sorted by their minimum distance to the point, so the closest comes first;
            // if the collector found no loops, this returns null.
            var highlightedLoop = _highlightedLoops.OrderBy(loop => loop.MinDistance(point)).FirstOrDefault();
            return highlightedLoop;
        }
        public IList<HighlightedCurve> GetHighlightedCurvesWithParts()
        {
            return _highlightedLoops
                .SelectMany(loop => loop.GetHighlightedCurvesWithParts()).ToList();
        }
    }
}
