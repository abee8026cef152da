/*
 * Shows one temporary point in the model where a new topography point would be added. A screen
 * position is turned into model coordinates and projected onto the active view's sketch plane
 * along the view direction. The result is drawn as point geometry in a single DirectShape that is
 * created on first use and reused afterwards. Init must run first, because it sets the document
 * and resets the shape id and the last position. Clear deletes the shape and asks the temporary
 * points storage to redraw.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TopoPointsStorageNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS.PointMovePlaneManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.CoordinateTransformerNS;

namespace UltimateTopographyEditTool.Entities.PointsAdderNS.AddPointsPreviewManagerNS
{
    internal class AddPointsPreviewManager : IAddPointsPreviewManager
    {
        private readonly ICoordinateTransformer _coordinateTransformer;
        private readonly IPointMovePlaneManager _pointMovePlaneManager;
        private readonly ITemporaryPointsStorage _temporaryPointsStorage;
        private readonly ITopoPointsStorage _topoPointsStorage;
        private UIDocument _uiDoc;
        private Document _doc;
        /// <summary>
        /// Id of the preview DirectShape. It is InvalidElementId until the first shape is made, and
        /// after Clear it still points at the deleted element, which IsValid reports as invalid, so
        /// the next preview builds a new shape.
        /// </summary>
        private ElementId _dirShapeId;
        /// <summary>
        /// Last position drawn, null until the first preview; GetLastPoint hands it out.
        /// </summary>
        private XYZ _lastPosition;

        public AddPointsPreviewManager(ICoordinateTransformer coordinateTransformer,
            IPointMovePlaneManager pointMovePlaneManager, ITemporaryPointsStorage temporaryPointsStorage)
        {
            _coordinateTransformer = coordinateTransformer;
            _pointMovePlaneManager = pointMovePlaneManager;
            _temporaryPointsStorage = temporaryPointsStorage;
        }

        public void Init(UIDocument uiDoc)
        {
            _uiDoc = uiDoc;
            _doc = uiDoc.Document;
            _dirShapeId = ElementId.InvalidElementId;
            _lastPosition = null;
        }

        /// <summary>
        /// Opens no transaction of its own, so the caller must already have one open for Revit to
        /// allow the shape creation and SetShape.
        /// </summary>
        public void CreatePreview(XYZ position)
        {
            _lastPosition = position;
            var point = Point.Create(position);
            GetDirectShape().SetShape(new List<GeometryObject> { point });
            _doc.Regenerate();
            _uiDoc.RefreshActiveView();
        }

        public void CreatePreview(System.Drawing.Point position)
        {
            var revitPoint = _coordinateTransformer.FromScreenToRevit(_uiDoc, position);
            var pointOnPlane = ProjectPointOnPlane(revitPoint);
            // When the projection yields null, the old preview is removed rather than left at a
            // stale spot.
            if (pointOnPlane == null)
            {
                Clear();
                return;
            }

            CreatePreview(pointOnPlane);
        }

        public void Clear()
        {
            if (!IsValid())
            {
                _temporaryPointsStorage.UpdateAll();
                return;
            }

            using (var tr = new Transaction(_doc, "Create a point for adding"))
            {
                tr.Start();
                _doc.Delete(_dirShapeId);
                tr.Commit();
            }

            _temporaryPointsStorage.UpdateAll();
        }

        public ElementId GetCurrentId() => _dirShapeId;

        public XYZ GetLastPoint() => _lastPosition;

        private XYZ ProjectPointOnPlane(XYZ revitPoint)
        {
            var view = _uiDoc.ActiveGraphicalView;
            // The plane is read from the view on every call, so a change of active view or sketch
            // plane is picked up.
            _pointMovePlaneManager.SetPlane(view.SketchPlane.GetPlane());
            return _pointMovePlaneManager.ProjectOnPlane(revitPoint, view.ViewDirection);
        }

        private DirectShape GetDirectShape()
        {
            var dirShape = GetCurrent();
            if (dirShape == null)
            {
                dirShape = CreateNew();
            }

            return dirShape;
        }

        private DirectShape CreateNew()
        {
            var dirShape = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
            _dirShapeId = dirShape.Id;
            return dirShape;
        }

        private DirectShape GetCurrent()
        {
            if (!IsValid())
            {
                return null;
            }

            return _doc.GetElement(_dirShapeId) as DirectShape;
        }

        /// <summary>
        /// After Init the id is InvalidElementId, for which GetElement returns null, so this is
        /// false until CreateNew runs.
        /// </summary>
        private bool IsValid() => _dirShapeId != null && _doc.GetElement(_dirShapeId) != null && _doc.GetElement(_dirShapeId).IsValidObject;
    }
}
