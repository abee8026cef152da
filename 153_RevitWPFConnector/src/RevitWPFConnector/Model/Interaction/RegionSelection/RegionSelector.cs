/*
 * Gathers a list of Revit points that the user clicks on one horizontal plane at a given
 * elevation, while a preview region is drawn in an intermediate model. Select registers the
 * preview shape and a background callback with the manager, then runs Process through the
 * manager's Start. Process loops on PickPoint until the shared _isWorking flag clears. That
 * happens either through Finish or when a pick throws while still working, which the code treats
 * as a user close and which empties Points. Between clicks, BackgroundAction projects the screen
 * cursor onto the same plane and feeds it to the preview.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using RevitWPFConnector.Common.Extensions;
using RevitWPFConnector.Common.UITools;
using RevitWPFConnector.IntermediateModel.Management;
using RevitWPFConnector.IntermediateModel.UI.Windows;
using RevitWPFConnector.Model.Shapes;
using Point = System.Windows.Point;
using SharpDX;
using Color = System.Windows.Media.Color;
using System.Linq;
using RevitWPFConnector.Common;

namespace RevitWPFConnector.Model.Interaction.RegionSelection
{
    /// <summary>
    /// A class that provides functionality and methods for selecting a region by points
    /// </summary>
    public class RegionSelector
    {
        private Document _doc;
        private UIDocument _uiDoc;
        private IntermediateModelManager _intermediateModelManager;

        /// <summary>
        /// Z of the horizontal plane that every stored point and every preview point is projected
        /// onto.
        /// </summary>
        private double _sourceElevation = 0;
        private ObjectSnapTypes _objectSnapTypes = ObjectSnapTypes.None;
        /// <summary>
        /// Loop flag shared by Process, Finish and the catch in PickPoint, where it tells a
        /// Finish-driven cancel apart from a user close.
        /// </summary>
        private bool _isWorking = true;
        /// <summary>
        /// Preview shape that receives every accepted point; it is added to the manager at the
        /// start of Select.
        /// </summary>
        private SelectionRegion _selectionRegion = new SelectionRegion(
            new SelectionRegionOptions()
            {
                LineColor = Color.FromArgb(255, 255, 0, 255),
                FillFaces = false,
                FaceColor = new Color4(0, 0, 1, 0.25f)
            });

        /// <summary>
        /// Is closed by the user
        /// </summary>
        public bool IsUserClosed = false;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="sourceElevation"></param>
        /// <param name="objectSnapTypes"></param>
        /// <param name="intermediateModelManager"></param>
        public RegionSelector(
            Document doc,
            double sourceElevation,
            ObjectSnapTypes objectSnapTypes,
            ref IntermediateModelManager intermediateModelManager
            )
        {
            _doc = doc;
            _uiDoc = new UIDocument(doc);

            _sourceElevation = sourceElevation;
            _objectSnapTypes = objectSnapTypes;
            // Only the reference held by the argument at this moment is stored, so the ref
            // parameter has no later effect.
            _intermediateModelManager = intermediateModelManager;
        }

        /// <summary>
        /// Метод выбора точек
        /// </summary>
        /// <returns></returns>
        public void Select()
        {
            // The shape and the background callback must be in place before Start, because Start
            // runs Process and the preview is updated while the user is picking.
            _intermediateModelManager.AddElement(_selectionRegion);
            _intermediateModelManager.SetBackgroundAction(BackgroundAction);
            try
            {
                _intermediateModelManager.Start(Process);
            }
            catch (Exception)
            {
                // ignore
            }
            finally
            {
                // Stop(true) runs even when Start throws, and such exceptions are swallowed, so a
                // failed selection still shuts the manager down.
                _intermediateModelManager?.Stop(true);
            }
        }

        /// <summary>
        /// Points
        /// </summary>
        public List<XYZ> Points = new List<XYZ>();

        /// <summary>
        /// FinishSelecting
        /// </summary>
        public void Finish()
        {
            // The flag is cleared before the selection is cancelled. If the cancel makes the
            // pending pick throw, PickPoint's catch sees _isWorking false and does not set
            // IsUserClosed, so Points is kept.
            _isWorking = false;
            WindowTools.CancelSelection();
        }


        private void Process()
        {
            while (_isWorking == true)
            {
                XYZ point = PickPoint();
                if (IsUserClosed == true)
                {
                    Points = new List<XYZ>();
                    _isWorking = false;
                }
                else
                {
                    // A null point comes from a failed projection or a cancelled pick; it is
                    // skipped, and the loop then checks _isWorking again.
                    if (point == null)
                        continue;
                    Points.Add(point);
                    _selectionRegion?.AddPoint(point);
                }
            }
        }

        private XYZ PickPoint()
        {
            try
            {
                XYZ resultPoint = _uiDoc.Selection.PickPoint(_objectSnapTypes);
                // The comparison is exact, so any Z that differs from the elevation, however
                // slightly, is projected. Example: elevation 10, a pick at (5,5,0) with view
                // direction (0,0,1) meets the plane through (0,0,10) with normal BasisZ at
                // (5,5,10).
                if (resultPoint.Z.Equals(_sourceElevation) == false)
                {
                    resultPoint = CoordinationUtils.IntersectRayWithPlane(resultPoint, _uiDoc.ActiveGraphicalView.ViewDirection, XYZ.BasisZ,
                        new XYZ(0, 0, _sourceElevation));
                    if (resultPoint == null)
                    {
                        return null;
                    }
                    resultPoint = resultPoint.Flat(_sourceElevation);
                }
                return resultPoint;
            }
            catch (Exception)
            {
                // An exception while still working is recorded as a user close; Process then
                // empties Points and stops the loop.
                if (_isWorking == true)
                {
                    IsUserClosed = true;
                }
            }
            return null;
        }

        private void BackgroundAction()
        {
            // Nothing is previewed until the first point has been picked.
            if (!CollectionHelper.NotNullOrEmpty(Points)) { return; }
            // если нет активного вида, значит невозможность что-либо делать дальше
            if (_uiDoc?.ActiveGraphicalView?.IsValidObject != true) { return; }

            // получаем UIView активного вида
            var view = _intermediateModelManager?.UIViews?.FirstOrDefault(IsActiveView);

            // если view не получен - то далее что-либо делать нет смысла
            if (view?.IsValidObject != true) { return; }

            // определяем точку в координатах Revit
            var pointRevit = CoordinationUtils.TransformToRevitPoint(_doc, view, new Point(Cursor.Position.X, Cursor.Position.Y), _sourceElevation);
            // если мышь не в области окна, то нет смысла дальше что-либо делать
            if (pointRevit == null) { return; }
            // получаем пересечение прямой и плоскости, где нет установленной геометрии
            pointRevit = CoordinationUtils.IntersectRayWithPlane(pointRevit, _uiDoc.ActiveGraphicalView.ViewDirection, XYZ.BasisZ,
                new XYZ(0, 0, _sourceElevation));
            // если пересечения не удалось получить - то смысла делать дальше что-либо нет
            if (pointRevit == null) { return; }
            // The cursor point goes through the same plane projection and Flat step as picked
            // points, so the preview lines up with what a click would store.
            pointRevit = pointRevit.Flat(_sourceElevation);

            _selectionRegion?.Update(pointRevit);
        }


        private bool IsActiveView(UIView view) => view.ViewId.Equals(_uiDoc.ActiveGraphicalView.Id);
    }
}
