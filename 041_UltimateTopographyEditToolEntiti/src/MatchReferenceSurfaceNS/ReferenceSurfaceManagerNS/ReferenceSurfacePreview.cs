/*
 * Shows one reference element as a preview in a Revit document: it highlights the element and
 * places topo points at its surface points. The surface points are extracted once in the
 * constructor and kept in the reference list. From that list, a zero offset produces halftoned
 * plain points, and any other offset produces copies raised along Z that are highlighted.
 * ChangeOffset and UnHighlight delete the points already placed before anything new is built.
 * GetRefSurfacePoints then returns the offset set when it has points, and the plain set otherwise.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.MatchReferenceSurfaceNS.ReferenceSurfaceManagerNS
{
    class ReferenceSurfacePreview
    {
        Document _doc;
        /// <summary>
        /// Element surface points, never moved; both the plain and the offset points are rebuilt
        /// from this list.
        /// </summary>
        IList<XYZ> _referencePoints;
        IInterfaceManager _interfaceManager;
        IPointsExtractor _pointsExtractor;
        Reference _reference;
        /// <summary>
        /// Plain points at the surface itself, created only for a zero offset.
        /// </summary>
        IList<ITopoPoint> _topoPoints;
        /// <summary>
        /// Points raised by the offset; when non-empty they take precedence in GetRefSurfacePoints.
        /// </summary>
        IList<ITopoPoint> _offsetedPoints;
        ITopoPointsFactory _topoPointsFactory;
        ITopoPointsDeleter _topoPointsDeleter;

        public bool IsHighlighted { get; private set; }

        public ReferenceSurfacePreview(Document doc, Reference reference)
        {
            Initialise(doc, reference);
            IsHighlighted = false;
            // Must come after Initialise, because GetPoints uses the document and the points
            // extractor that Initialise sets; it replaces the empty list Initialise created.
            _referencePoints = GetPoints(reference);
        }

        void Initialise(Document doc, Reference reference)
        {
            _doc = doc;
            _interfaceManager = IoCContainer.ResolveMain<IInterfaceManager>();
            _pointsExtractor = IoCContainer.ResolveMain<IPointsExtractor>();
            _reference = reference;
            _referencePoints = new List<XYZ>();
            _topoPoints = new List<ITopoPoint>();
            _offsetedPoints = new List<ITopoPoint>();
            _topoPointsFactory = IoCContainer.ResolveMain<ITopoPointsFactory>();
            _topoPointsDeleter = IoCContainer.ResolveMain<ITopoPointsDeleter>();
        }

        IList<XYZ> GetPoints(Reference reference)
        {
            var element = _doc.GetElement(reference);
            return _pointsExtractor.GetReferenceSurfacePointsForCreateFromSavedPoints(element);
        }

        /// <summary>
        /// The element override is applied for every offset, and only one of the two point sets is
        /// created per call.
        /// </summary>
        public void Highlight(double offset)
        {
            HighlightElement();

            if(IsZeroOffset(offset))
                CreateReferenceTopoPoints();
            else
                CreateOffsetedPointsFromOffset(offset);

            IsHighlighted = true;
        }

        void CreateOffsetedPointsFromOffset(double offset)
        {
            _offsetedPoints = CreateOffsetedPoints(offset);
            HighlightOffsettedPoints(_offsetedPoints);
        }

        /// <summary>
        /// The old offset points and plain points are always removed. A zero offset builds the plain
        /// points again; any other offset builds offset copies.
        /// </summary>
        public void ChangeOffset(double offset)
        {
            DeleteTopoPoints(_offsetedPoints);
            // Emptying this list matters because GetRefSurfacePoints prefers it whenever it has
            // items. Without it, going from offset 2 to offset 0 would still return the deleted
            // offset points.
            _offsetedPoints = new List<ITopoPoint>();
            DeleteTopoPoints(_topoPoints);
            _topoPoints = new List<ITopoPoint>();

            // With a zero offset only the plain points are shown, and those are what
            // GetRefSurfacePoints returns.
            if (IsZeroOffset(offset))
                CreateReferenceTopoPoints();
            else
                CreateOffsetedPointsFromOffset(offset);

        }

        /// <summary>
        /// False when no plain points exist; otherwise reports the highlight state of the first
        /// plain point only.
        /// </summary>
        bool AreReferencePointsVisible()
        {
            var topoPoint = _topoPoints.FirstOrDefault();

            if (topoPoint == null)
                return false;

            return topoPoint.IsHighlighted;
        }

        /// <summary>
        /// double.Epsilon is the smallest positive double, so only an exact 0 or -0 counts as zero.
        /// An offset of 1e-10 still takes the offset branch.
        /// </summary>
        bool IsZeroOffset(double offset)
        {
            return Math.Abs(offset) < double.Epsilon;
        }

        void HighlightOffsettedPoints(IList<ITopoPoint> offsetedPoints)
        {
            foreach (var point in offsetedPoints)
            {
                point.Highlight();
            }
        }

        IList<ITopoPoint> CreateOffsetedPoints(double offset)
        {
            // Shifts each point straight up by the offset, for example offset 2 moves (10, 5, 3)
            // to (10, 5, 5); a negative offset moves points down.
            Transform translation = Transform.CreateTranslation(XYZ.BasisZ * offset);

            return _referencePoints
                .Select(translation.OfPoint)
                .Select(s => _topoPointsFactory.GetTopoPoint(_doc, s, true))
                .ToList();
        }

        void CreateReferenceTopoPoints()
        {
            // The list is reassigned rather than appended to, so any earlier plain points must be
            // deleted first, as ChangeOffset does.
            _topoPoints = _referencePoints
                .Select(s => _topoPointsFactory.GetTopoPoint(_doc, s))
                .ToList();

            foreach (var topoPoint in _topoPoints)
            {
                topoPoint.SetHalftone();
            }
        }

        void HighlightElement()
        {
            _interfaceManager.SetHighlightingSettings(_reference.ElementId);
        }

        /// <summary>
        /// Removes the element override and deletes both point sets. Offset points go before the
        /// flag is cleared, and plain points after it.
        /// </summary>
        public void UnHighlight()
        {
            ResetOverrideSettingsOnElement();
            DeleteTopoPoints(_offsetedPoints);
            IsHighlighted = false;
            DeleteTopoPoints(_topoPoints);

        }

        private void DeleteTopoPoints(IList<ITopoPoint> topoPoints)
        {
            _topoPointsDeleter.Delete(_doc, topoPoints);
        }

        void ResetOverrideSettingsOnElement()
        {
            _interfaceManager.ClearHighlightSettings(_reference.ElementId);
        }
        public IList<ITopoPoint> GetRefSurfacePoints()
        {
            if (_offsetedPoints.Any())
                return _offsetedPoints;

            return _topoPoints;
        }
    }
}
