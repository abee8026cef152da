/*
 * Keeps one preview object per picked element and lets at most one of them be highlighted at a
 * time. Proceed toggles a pick: picking the highlighted element clears it, and picking another
 * moves the highlight there with the given offset. The highlighted preview is the shared state
 * that the point getters and ChangeElevation read. Init must run first, because it creates the
 * cache and sets the document.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

namespace UltimateTopographyEditTool.Entities.MatchReferenceSurfaceNS.ReferenceSurfaceManagerNS
{
    class ReferenceSurfaceManager : IReferenceSurfaceManager
    {
        Document _doc;
        /// <summary>
        /// Cache keyed by ElementId, so each element's reference points are extracted only once. A
        /// later reference to the same element reuses the preview built from the first reference.
        /// </summary>
        Dictionary<ElementId, ReferenceSurfacePreview> _dict;

        /// <summary>
        /// Null when nothing is highlighted; the point getters and ChangeElevation then return
        /// empty or do nothing.
        /// </summary>
        ReferenceSurfacePreview _highlightedPreview;

        public void Init(Document doc)
        {
            _doc = doc;
            _highlightedPreview = null;
            _dict = new Dictionary<ElementId, ReferenceSurfacePreview>();
        }

        /// <summary>
        /// A click on the element that is already highlighted turns it off, so a second click on it
        /// clears the selection. A click on any other element replaces the current highlight.
        /// </summary>
        public void Proceed(Reference reference, double offset)
        {
            ReferenceSurfacePreview rsPrevew = GetReferenceSurfacePreview(reference);
            if (rsPrevew.IsHighlighted)
            {
                Unhighlight(rsPrevew);
            }
            else
            {
                ChangeHighlighted(rsPrevew, offset);
            }
        }

        public void UnhighlightCurrent()
        {
            Unhighlight(_highlightedPreview);
        }

        public bool IsSomethingHighlighted()
        {
            return _highlightedPreview != null;
        }

        /// <summary>
        /// Returns an empty list, never null, when nothing is highlighted. With clone set, each
        /// point is passed through Clone; without it, the list is new but holds the preview's own
        /// point objects.
        /// </summary>
        public IList<ITopoPoint> GetHighlightedReferenceSurfacePoints(bool clone)
        {
            if (clone)
            {
                var refSurfacePoints = _highlightedPreview?.GetRefSurfacePoints().Select(s => s.Clone()).ToList();
                if (refSurfacePoints == null)
                    refSurfacePoints = new List<ITopoPoint>();

                return refSurfacePoints;
            }
            else
            {
                var refSurfacePoints = _highlightedPreview?.GetRefSurfacePoints().ToList();
                if (refSurfacePoints == null)
                    refSurfacePoints = new List<ITopoPoint>();

                return refSurfacePoints;
            }
        }

        /// <summary>
        /// Counts the same set GetRefSurfacePoints returns: the offset points when any exist,
        /// otherwise the plain points.
        /// </summary>
        public int GetHighlightedReferenceSurfacePointsCount()
        {
            var refSurfacePoints = _highlightedPreview?.GetRefSurfacePoints();
            if (refSurfacePoints == null)
                return 0;

            return refSurfacePoints.Count;
        }

        public void ChangeElevation(double offset)
        {
            if (_highlightedPreview == null)
                return;

            _highlightedPreview.ChangeOffset(offset);

        }

        /// <summary>
        /// The old highlight is removed first, which also sets the field to null, so its points are
        /// deleted before the new preview creates its own.
        /// </summary>
        void ChangeHighlighted(ReferenceSurfacePreview referenceSurfacePreview, double offset)
        {
            Unhighlight(_highlightedPreview);

            referenceSurfacePreview.Highlight(offset);
            _highlightedPreview = referenceSurfacePreview;
        }

        /// <summary>
        /// The field is set to null even when the argument is null, so calling this with nothing
        /// highlighted is harmless.
        /// </summary>
        void Unhighlight(ReferenceSurfacePreview referenceSurfacePreview)
        {
            if (referenceSurfacePreview != null)
            {
                referenceSurfacePreview.UnHighlight();
            }
            _highlightedPreview = null;
        }

        /// <summary>
        /// Looks up the cached preview for the element, or builds and caches one on first pick.
        /// </summary>
        ReferenceSurfacePreview GetReferenceSurfacePreview(Reference reference)
        {
            var rsPreview = GetCurrent(reference);
            if (rsPreview == null)
            {
                rsPreview = CreateNew(reference);
            }
            return rsPreview;
        }

        ReferenceSurfacePreview CreateNew(Reference reference)
        {
            ReferenceSurfacePreview rsPreview = new ReferenceSurfacePreview(_doc, reference);
            _dict.Add(reference.ElementId, rsPreview);
            return rsPreview;
        }

        ReferenceSurfacePreview GetCurrent(Reference reference)
        {
            if (_dict.ContainsKey(reference.ElementId))
            {
                return _dict[reference.ElementId];
            }
            return null;
        }

    }
}
