/*
 * Keeps one preview per picked surface element and makes sure at most one of them is highlighted
 * at a time. Proceed works as a toggle: picking the highlighted element turns it off, and picking
 * another element moves the highlight to it with the given offset. Previews are created on first
 * pick, keyed by element id, and kept in the cache from then on, so Init must run first because it
 * creates that cache. The point, count and elevation queries act only on the highlighted preview
 * and return empty results when nothing is highlighted.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;

namespace UltimateTopographyEditTool.Entities.MatchReferenceSurfaceNS.ReferenceSurfaceManagerNS
{
    internal class ReferenceSurfaceManager : IReferenceSurfaceManager
    {
        private Document _doc;
        private Dictionary<ElementId, ReferenceSurfacePreview> _dict;
        /// <summary>
        /// Holds the one highlighted preview or null; ChangeHighlighted and Unhighlight keep it in
        /// step with that preview's IsHighlighted flag.
        /// </summary>
        private ReferenceSurfacePreview _highlightedPreview;

        public void Init(Document doc)
        {
            _doc = doc;
            // Reinitialising drops all cached previews and forgets the current highlight without
            // calling UnHighlight on it.
            _dict = new Dictionary<ElementId, ReferenceSurfacePreview>();
            _highlightedPreview = null;
        }

        public void Proceed(Reference reference, double offset)
        {
            var referenceSurfacePreview = GetReferenceSurfacePreview(reference);
            // Picking element A twice turns its highlight off, while picking A and then B
            // unhighlights A before highlighting B.
            if(referenceSurfacePreview.IsHighlighted) 
                Unhighlight(referenceSurfacePreview);
            else 
                ChangeHighlighted(referenceSurfacePreview, offset);
        }

        public void UnhighlightCurrent()
        {
            Unhighlight(_highlightedPreview);
        }


        public bool IsSomethingHighlighted()
        {
            return _highlightedPreview != null;
        }

        public IList<ITopoPoint> GetHighlightedReferenceSurfacePoints(bool clone)
        {
            // With clone set, callers get copies made by Clone, so changing them leaves the
            // preview's points untouched; otherwise the new list holds the preview's own point
            // objects.
            if (clone)
            {
                var referenceSurfacePoints = _highlightedPreview?.GetRefSurfacePoints().Select(s => s.Clone()).ToList();
                return referenceSurfacePoints ?? new List<ITopoPoint>();
            }
            var preview = _highlightedPreview?.GetRefSurfacePoints().ToList();
            return preview ?? new List<ITopoPoint>();
        }

        public int GetHighlightedReferenceSurfacePointsCount()
        {
            var preview = _highlightedPreview;
            if (preview == null)
                return 0;
            return preview.GetRefSurfacePoints().Count;
        }

        public void ChangeElevation(double offset)
        {
            var highlightedPreview = _highlightedPreview;
            if (highlightedPreview == null)
                return;
            // Rebuilds the highlighted preview's points at the new offset and does nothing when no
            // preview is highlighted.
            highlightedPreview.ChangeOffset(offset);
        }

        private void ChangeHighlighted(ReferenceSurfacePreview referenceSurfacePreview, double offset)
        {
            // The previous preview is unhighlighted first, so only one element at a time carries
            // the override and preview points.
            _highlightedPreview?.UnHighlight();
            referenceSurfacePreview.Highlight(offset);
            _highlightedPreview = referenceSurfacePreview;
        }

        private void Unhighlight(ReferenceSurfacePreview referenceSurfacePreview)
        {
            referenceSurfacePreview?.UnHighlight();
            _highlightedPreview = null;
        }

        private ReferenceSurfacePreview GetReferenceSurfacePreview(Reference reference)
        {
            return GetCurrent(reference) ?? CreateNew(reference);
        }

        private ReferenceSurfacePreview CreateNew(Reference reference)
        {
            var referenceSurfacePreview = new ReferenceSurfacePreview(_doc, reference);
            // Add cannot meet a duplicate key here, because GetReferenceSurfacePreview calls this
            // only after GetCurrent found no entry for the id.
            _dict.Add(reference.ElementId, referenceSurfacePreview);
            return referenceSurfacePreview;
        }

        private ReferenceSurfacePreview GetCurrent(Reference reference)
        {
            return _dict.ContainsKey(reference.ElementId) ? _dict[reference.ElementId] : null;
        }
    }
}
