/*
 * Wraps one host element's edge loops for highlighting: the constructor runs an EdgeCollector over
 * the element, wraps each collected curve list in a HighlightedLoop tagged with the host id, and
 * keeps the collector's validity flag and host solid. Callers then find the loop nearest a picked
 * point or gather the highlighted curves of all loops.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CurbRampCreator.Common;
namespace CurbRampCreator.Main.Selection.Highlight
{
    public class HighlightedSet
    {
        IList<HighlightedLoop> _highlightedLoops;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly ElementId _elementId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly bool _isValid;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly Solid _hostSolid;


        private HighlightedLoop CreateLoop(List<Curve> list)
        {
            var highlightedLoop = new HighlightedLoop(list, HostId);
            return highlightedLoop;
        }

        public HighlightedSet(Element elem)
        {
            // This must be set before the loops are built, because CreateLoop reads HostId while
            // ToList runs the Select below.
            _elementId = elem.Id;
            var edgeCollector = new EdgeCollector(elem);
            _isValid = edgeCollector.IsValid;
            _highlightedLoops = edgeCollector.Loops
                .Select(CreateLoop)
                .ToList();
            _hostSolid = edgeCollector.HostSolid;
        }

        public ElementId HostId => _elementId;
        public bool IsAnyHighlighted => _highlightedLoops.Any(x => x.IsAnyHighlighted);

        public bool IsValid => _isValid;

        public Solid HostSolid => _hostSolid;


        public HighlightedLoop GetNearestLoop(XYZ point)
        {
            // Loops are sorted by their minimum distance to the point and the first is taken. With
            // no loops the result is null, and on a tie the earlier loop wins because OrderBy
            // keeps the input order.
            var nearestLoop = _highlightedLoops.OrderBy(highlightedLoop => highlightedLoop.MinDistance(point)).FirstOrDefault();
            return nearestLoop;
        }

        public IList<HighlightedCurve> GetHighlightedCurvesWithParts()
        {
            var highlightedCurves = _highlightedLoops.SelectMany(highlightedLoop => highlightedLoop.GetHighlightedCurvesWithParts())
                .ToList();

            return highlightedCurves;
        }
    }
}
