/*
 * Draws the temporary geometry for a region being picked. This geometry is the fixed segments
 * between consecutive border points, plus rubber-band lines from the first and last points to a
 * cursor position. Each line gets the CrossLine style, is created through DirectShapeCreator, and
 * has its id kept so it can be deleted later. Init must run before use, and creating or deleting
 * elements relies on the caller's open transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan
{
    public class SpecifySurfaceRegionPreviewCreator
    {
        /// <summary>
        /// Every point added in order; Clear does not empty it, so the points stay readable after
        /// the preview is removed.
        /// </summary>
        private IList<XYZ> _borderPoints;
        /// <summary>
        /// One id per segment between consecutive border points; an id can be InvalidElementId when
        /// the segment was too short.
        /// </summary>
        private IList<ElementId> _boundingLines;
        /// <summary>
        /// Lines to the cursor, replaced on each RebuildPreview.
        /// </summary>
        private IList<ElementId> _previewLines;
        private Document _document;
        private double _shortCurveTolerance;
        private readonly DirectShapeCreator _directShapeCreator;
        private readonly InterfaceManager _interfaceManager;

        public SpecifySurfaceRegionPreviewCreator(DirectShapeCreator directShapeCreator, InterfaceManager interfaceManager)
        {
            _directShapeCreator = directShapeCreator;
            _interfaceManager = interfaceManager;
        }

        public void Init(UIApplication uiapp)
        {
            _borderPoints = new List<XYZ>();
            _boundingLines = new List<ElementId>();
            _previewLines = new List<ElementId>();
            _document = uiapp.ActiveUIDocument.Document;
            // The 1% margin makes points closer than slightly more than Revit's short curve
            // tolerance produce no line, rather than a curve right at the limit.
            _shortCurveTolerance = uiapp.Application.ShortCurveTolerance * 1.01;
        }
        
        public void RebuildPreview(XYZ point)
        {
            DeletePreviewElements();
            _previewLines=GetElementIds(point);
        }

        private IList<ElementId> GetElementIds(XYZ a)
        {
            var count = _borderPoints.Count;
            // With no points nothing is drawn; with one point a single line runs to the cursor.
            // With two or more, lines run from both the first and the last point, which closes the
            // outline through the cursor.
            var result = count == 0
                ? new List<ElementId>()
                : count == 1
                    ? GetElementIdsForOnePointInPreview(a)
                    : GetElementIdsForAllPointsInPreview(a);
            return result;
        }

        private IList<ElementId> GetElementIdsForAllPointsInPreview(XYZ a)
        {
            var first = AddLine(_borderPoints[0], a);
            var last = AddLine(_borderPoints.Last(), a);
            IList<ElementId> ids = new List<ElementId>
            {
                first,
                last,
            };
            return ids;
        }

        private IList<ElementId> GetElementIdsForOnePointInPreview(XYZ a)
        {
            IList<ElementId> ids = new List<ElementId>
            {
                AddLine(_borderPoints[0], a),
            };
            return ids;
        }

        private ElementId AddLine(XYZ firstPoint, XYZ secondPoint)
        {
            Line line = null;
            try
            {
                // Lines that are too short, or that Line.CreateBound rejects, end up null and give
                // InvalidElementId; these ids are still stored, and DeleteElements filters them
                // out.
                line = firstPoint.DistanceTo(secondPoint) < _shortCurveTolerance
                    ? null
                    : Line.CreateBound(firstPoint, secondPoint);
            }
            catch
            {
                // ignored
            }
            var isReturnInvalidElement = line == null;
            if (isReturnInvalidElement)
            {
                return ElementId.InvalidElementId;
            }
            _interfaceManager.SetLineStyle(line,InnerLineStyle.CrossLine);
            var elementId = _directShapeCreator.Create(new List<GeometryObject> { line });
            return elementId;
        }

        private void DeletePreviewElements()
        {
            DeleteElements(_previewLines);
        }

        public void AddPoint(XYZ point)
        {
            // The first point only starts the outline; each later point adds a segment from the
            // previous last point before it is appended.
            var isFirstPoint = _borderPoints.Count == 0;
            if (isFirstPoint)
            {
                _borderPoints.Add(point);
            }
            else
            {
                AddNewBoundingLine(point);
            }
        }

        private void AddNewBoundingLine(XYZ a)
        {
            var boundingLine = AddLine(_borderPoints.Last(), a);
            _boundingLines.Add(boundingLine);
            _borderPoints.Add(a);
        }

        /// <summary>
        /// Deletes the preview and bounding lines but keeps _borderPoints.
        /// </summary>
        public void Clear()
        {
            DeletePreviewElements();
            ClearBoundingLines();
        }

        public IList<XYZ> GetBorderPoints()
        {
            // Returns the internal list itself, so later AddPoint calls show through any reference
            // already handed out.
            var result = _borderPoints;
            return result;
        }

        private void ClearBoundingLines()
        {
            DeleteElements(_boundingLines);
            _boundingLines = new List<ElementId>();
        }

        private bool IsValid(ElementId a)
        {
            var isIdValid = !a.Equals(ElementId.InvalidElementId);
            // An id counts only when it is not InvalidElementId and still resolves to a valid
            // element. This keeps ids that failed to create, or that were already deleted, out of
            // Document.Delete.
            var isElementValid = isIdValid && _document.GetElement(a) is {IsValidObject: true};
            return isElementValid;
        }

        private void DeleteElements(IList<ElementId> a)
        {
            var ids = a.Where(IsValid)
                .ToList();
            var hasIdsToDelete = ids.Any();
            if (hasIdsToDelete)
            {
                _document.Delete(ids);
            }
        }
    }
}
