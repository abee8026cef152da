/*
 * Shows a preview for one picked surface element: the element gets a highlight override, and topo
 * points are placed at positions read from it. The positions are extracted once in the constructor
 * and reused. Each call to Highlight or ChangeOffset builds new points from them, either halftoned
 * at the original heights when the offset is effectively zero, or highlighted and moved vertically
 * by the offset. Two lists hold the shown points, one for each mode, and GetRefSurfacePoints
 * returns whichever one is in use. UnHighlight removes the override and deletes the points through
 * the deleter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.MatchReferenceSurfaceNS.ReferenceSurfaceManagerNS
{
    internal class ReferenceSurfacePreview
    {
        private Document _doc;
        /// <summary>
        /// Source positions read from the element once and never changed, so every offset is
        /// measured from them and not from an earlier offset.
        /// </summary>
        private IList<XYZ> _referencePoints;
        private IInterfaceManager _interfaceManager;
        private IPointsExtractor _pointsExtractor;
        private Reference _reference;
        private IList<ITopoPoint> _topoPoints;
        /// <summary>
        /// Points created for a nonzero offset; empty while the zero-offset halftone points in
        /// _topoPoints are in use.
        /// </summary>
        private IList<ITopoPoint> _offsetedPoints;
        private ITopoPointsFactory _topoPointsFactory;
        private ITopoPointsDeleter _topoPointsDeleter;

        public ReferenceSurfacePreview(Document doc, Reference reference)
        {
            // Initialise must run before GetPoints, which needs _doc and the points extractor it
            // sets.
            Initialise(doc, reference);
            IList<XYZ> points = GetPoints(reference);
            _referencePoints = points;
        }

        private void Initialise(Document doc, Reference reference)
        {
            _doc = doc;
            _pointsExtractor = IoCContainer.ResolveMain<IPointsExtractor>();
            _topoPointsFactory = IoCContainer.ResolveMain<ITopoPointsFactory>();
            _topoPoints = new List<ITopoPoint>();
            _topoPointsDeleter = IoCContainer.ResolveMain<ITopoPointsDeleter>();
            _offsetedPoints = new List<ITopoPoint>();
            _reference = reference;
            _interfaceManager = IoCContainer.ResolveMain<IInterfaceManager>();
            _referencePoints = new List<XYZ>();
        }

        private IList<XYZ> GetPoints(Reference reference)
        {
            var surface = _doc.GetElement(reference);
            return _pointsExtractor.GetReferenceSurfacePointsForCreateFromSavedPoints(surface);

        }

        /// <summary>
        /// Set by Highlight and cleared by UnHighlight; ChangeOffset leaves it unchanged.
        /// </summary>
        public bool IsHighlighted { get; private set; } = false;

        public void Highlight(double offset)
        {
            HighlightElement();
            // Offsets smaller than 1e-6 in size count as zero, so 0.0000005 shows halftone points
            // at the reference heights, while 0.5 shows highlighted points half a unit higher.
            if (IsZeroOffset(offset))
                CreateReferenceTopoPoints();
            else
                CreateOffsetedPointsFromOffset(offset);

            IsHighlighted = true;
        }

        private void CreateOffsetedPointsFromOffset(double offset)
        {
            _offsetedPoints = CreateOffsetedPoints(offset);
            HighlightOffsettedPoints(_offsetedPoints);
        }

        /// <summary>
        /// The old offset points and halftone points are always removed. A zero offset shows the
        /// halftone points alone, and a nonzero offset shows the offset points alone.
        /// </summary>
        public void ChangeOffset(double offset)
        {
            // Each list is replaced with an empty one after deletion, because GetRefSurfacePoints
            // chooses _offsetedPoints whenever it has any entries, and a leftover list would hand
            // out deleted points.
            DeleteTopoPoints(_offsetedPoints);
            _offsetedPoints = new List<ITopoPoint>();
            DeleteTopoPoints(_topoPoints);
            _topoPoints = new List<ITopoPoint>();

            if (IsZeroOffset(offset))
                CreateReferenceTopoPoints();
            else
                CreateOffsetedPointsFromOffset(offset);
        }

        private bool AreReferencePointsVisible()
        {
            return _topoPoints.FirstOrDefault()?.IsHighlighted ?? false;
        }

        private bool IsZeroOffset(double offset)
        {
            return Math.Abs(offset) < 1e-6;
        }

        private void HighlightOffsettedPoints(IList<ITopoPoint> offsetedPoints)
        {
            foreach (var offsetedPoint in offsetedPoints)
            {
                offsetedPoint.Highlight();
            }
        }

        private IList<ITopoPoint> CreateOffsetedPoints(double offset)
        {
            // For offset 2, a reference point (10, 5, 3) becomes (10, 5, 5); X and Y never change.
            Transform transform = Transform.CreateTranslation(XYZ.BasisZ * offset);
            return _referencePoints.Select(transform.OfPoint).Select(s => _topoPointsFactory.GetTopoPoint(_doc, s, false)).ToList();
        }

        private void CreateReferenceTopoPoints()
        {
            _topoPoints = _referencePoints.Select(s => _topoPointsFactory.GetTopoPoint(_doc, s, false)).ToList();
            foreach (var topoPoint in _topoPoints)
            {
                // Zero-offset points are halftoned instead of highlighted, so they look different
                // from offset points.
                topoPoint.SetHalftone();
            }
        }

        private void HighlightElement()
        {
            _interfaceManager.SetHighlightingSettings(_reference.ElementId);
        }

        public void UnHighlight()
        {
            ResetOverrideSettingsOnElement();
            // Both lists are deleted because which one holds points depends on the last offset
            // used.
            DeleteTopoPoints(_offsetedPoints);
            DeleteTopoPoints(_topoPoints);
            IsHighlighted = false;
        }

        private void DeleteTopoPoints(IList<ITopoPoint> topoPoints)
        {
            _topoPointsDeleter.Delete(_doc, topoPoints);
        }

        private void ResetOverrideSettingsOnElement()
        {
            _interfaceManager.ClearHighlightSettings(_reference.ElementId);
        }

        public IList<ITopoPoint> GetRefSurfacePoints()
        {
            // Offset points are returned whenever any exist; otherwise the halftone points are
            // returned, and that list may be empty.
            return _offsetedPoints.Any() ? _offsetedPoints : _topoPoints;
        }
    }
}
