/*
 * Controls picking when adding points to the topo element, in one of two modes read from the view
 * model. In projection mode, any unmarked element passes. Each check writes the part of the topo
 * mesh under the cursor into a marked DirectShape as a highlight. In the other mode, only elements
 * of the OST_CLines category pass, and only in a view looking straight down or up. Every reference
 * on an allowed element also drives the point preview, throttled by cursor movement.
 * CreateDirectShapeElement must run before projection mode is used, since IsUnderTheTopoElement
 * writes into that shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Storages.MarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.CoordinateTransformerNS;
using UltimateTopographyEditTool.IoC;
using Mesh = Autodesk.Revit.DB.Mesh;
using Point = System.Drawing.Point;
using Autodesk.Revit.DB.DirectContext3D;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters
{
    internal class AddPointsSelectionFilter : ISelectionFilter
    {
        private readonly ElementId _topoId;
        private Point _lastPosition;
        private readonly ElementCategoryFilter _workPlaneFilter;
        private readonly UIDocument _uiDoc;
        private readonly IFiltersFactory _filtersFactory;
        private readonly ITopoElement _topoElem;
        private readonly ICoordinateTransformer _coordinateTransformer;
        private DirectShape _directShape;
        private readonly IMarkStorage _markStorage;
        private readonly IZoomToFitManager _zoomToFitManager;
        private readonly IPressKey _pressKey;

        public AddPointsSelectionFilter(UIDocument uiDoc, ElementId topoId, IFiltersFactory filtersFactory)
        {
            _topoId = topoId;
            _topoElem = IoCContainer.ResolveMain<ITopoManager>().GetTopoElement();
            _uiDoc = uiDoc;
            _coordinateTransformer = IoCContainer.ResolveMain<ICoordinateTransformer>();
            _pressKey = IoCContainer.ResolveMain<IPressKey>();
            _filtersFactory = filtersFactory;
            _markStorage = IoCContainer.ResolveMain<IMarkStorage>();
            // The category filter used for the non-projection mode.
            _workPlaneFilter = new ElementCategoryFilter(BuiltInCategory.OST_CLines);
            _zoomToFitManager = IoCContainer.ResolveMain<IZoomToFitManager>();
        }

        public void CreateDirectShapeElement(Document document)
        {
            // A generic model DirectShape is created, which needs an open transaction, and
            // recorded in the mark storage. IsUnderTheTopoElement then refuses it as a pick target
            // while reusing it for the highlight.
            _directShape =
                DirectShape.CreateElement(document, new ElementId(BuiltInCategory.OST_GenericModel));
            _markStorage.Set(_directShape);
        }

        public bool AllowElement(Element elem)
        {
            if (_zoomToFitManager.NeedToBeLaunch())
            {
                _zoomToFitManager.ZoomToFit();
            }

            if (!IsActiveViewAllowed())
                return false;
            // The current preview element is never pickable, so the cursor cannot settle on the
            // preview it produced.
            if (IoCContainer.AddPointsPreviewManager.GetCurrentId().Equals(elem.Id))
                return false;

            if (IoCContainer.ViewModelManager.GetAddPointsMode() == AddPointsMode.Projecition)
            {
                return IsUnderTheTopoElement(elem);
            }

            return CheckElementsInAbsoluteMode(elem);
        }

        private bool IsUnderTheTopoElement(Element elem)
        {
            if (_markStorage.IsMarked(elem))
                return false;
            // The cursor's screen position is mapped to model coordinates. When that mapping
            // fails, no element is allowed.
            var pos = _coordinateTransformer.FromScreenToRevit(_uiDoc, System.Windows.Forms.Cursor.Position);
            if (pos == null)
                return false;
            // The ray points away from the viewer and starts 100 internal units back along the
            // view direction. For example, in a top view the direction (0,0,1) becomes (0,0,-1),
            // so a cursor point at z=0 starts the search at z=100 looking down.
            var dir = _uiDoc.ActiveGraphicalView.ViewDirection.Negate().Normalize();
            Mesh mesh = _topoElem.GetTriangleMeshUnder(pos - dir*100, dir);
            // A null mesh is dropped, so the shape is set with an empty list when nothing lies
            // under the cursor.
            _directShape.SetShape(new List<GeometryObject>() { mesh }.Where(x => x != null).ToList());
            // Regeneration makes the changed shape part of the document while the pick continues.
            elem.Document.Regenerate();
            return true;
        }

        private bool IsActiveViewAllowed()
        {
            return _filtersFactory.IsViewValidForSelecting(_uiDoc.ActiveGraphicalView);
        }

        private bool CheckElementsInAbsoluteMode(Element elem)
        {
            if (!IsTopOrBottomView())
                return false;
            return _workPlaneFilter.PassesFilter(elem);
        }

        private bool IsTopOrBottomView()
        {
            var viewDirection = _uiDoc.ActiveGraphicalView.ViewDirection.Normalize();
            // Only views whose direction is almost exactly +Z or −Z qualify; a tilted 3D view
            // fails.
            return viewDirection.IsAlmostEqualTo(XYZ.BasisZ) || viewDirection.IsAlmostEqualTo(XYZ.BasisZ.Negate());
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // Every reference on an allowed element is accepted. This call only serves to move the
            // point preview.
            CreatePreview(position);
            return true;
        }

        /// <summary>
        /// Cursor positions count as equal while both axes differ by under 6 pixels. For example,
        /// (100,100) and (105,103) match, but (100,100) and (106,100) do not.
        /// </summary>
        private bool ComparePositions(Point point1, Point point2)
        {
            return Math.Abs(point1.X - point2.X) < 6 && Math.Abs(point1.Y - point2.Y) < 6;
        }

        private void CreatePreview(XYZ position)
        {
            // The preview is rebuilt only after the cursor has moved 6 or more pixels on an axis
            // since the last rebuild. _lastPosition starts at (0,0). The model point passed in is
            // not used for this test.
            if (ComparePositions(_lastPosition, System.Windows.Forms.Cursor.Position))
                return;

            _lastPosition = System.Windows.Forms.Cursor.Position;
            IoCContainer.AddPointsPreviewManager.CreatePreview(position);
        }
    }
}
