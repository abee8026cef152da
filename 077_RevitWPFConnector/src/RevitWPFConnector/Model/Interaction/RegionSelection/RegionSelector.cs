using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using RevitWPFConnector.Common;
using RevitWPFConnector.Common.Extensions;
using RevitWPFConnector.Common.UITools;
using RevitWPFConnector.IntermediateModel.Management;
using RevitWPFConnector.Model.Shapes;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Color = System.Windows.Media.Color;
using Cursor = System.Windows.Forms.Cursor;

namespace RevitWPFConnector.Model.Interaction.RegionSelection
{
    /// <summary>
    /// Collects a polygon of points on the horizontal plane at the source elevation, with a preview
    /// edge that follows the cursor.
    /// </summary>
    public class RegionSelector
    {
        #region Private Fields

        /// <summary>
        /// Instance of the Revit document.
        /// </summary>
        private Document _document;

        /// <summary>
        /// Instance of the UIDocument for interactions.
        /// </summary>
        private UIDocument _uiDocument;

        /// <summary>
        /// Elevation of the source element used in selection.
        /// </summary>
        private double _sourceElevation;

        /// <summary>
        /// Specifies the types of snapping to apply during point selection.
        /// </summary>
        private ObjectSnapTypes _objectSnapTypes;

        /// <summary>
        /// Flag indicating whether point selection is active or finished.
        /// </summary>
        private bool _selecting = true;

        /// <summary>
        /// Instance of the intermediate model manager for managing 3D data.
        /// </summary>
        private IntermediateModelManager _intermediateModelManager;

        /// <summary>
        /// Shape representing the selection region.
        /// </summary>
        private SelectionRegion _selectionRegion = new SelectionRegion(new SelectionRegionOptions()
        {
            LineColor = Color.FromArgb(255, 255, 0, 255),
            FillFaces = false,
            FaceColor = new Color4(0, 0, 1, 0.25f)
        });

        #endregion Private Fields

        #region Public Fields

        /// <summary>
        /// Picked points in order, all at the source elevation; reset to empty when the user
        /// cancels.
        /// </summary>
        public List<XYZ> Points = new List<XYZ>();

        /// <summary>
        /// Set when a pick throws while selection is still active, which is taken as the user
        /// pressing Escape.
        /// </summary>
        public bool IsUserClosed;

        #endregion Public Fields

        #region Public Constructors

        public RegionSelector(Document doc, double sourceElevation, ObjectSnapTypes objectSnapTypes, ref IntermediateModelManager intermediateModelManager)
        {
            // Initialize private fields
            _document = doc;
            _uiDocument = new UIDocument(doc);
            _sourceElevation = sourceElevation;
            _objectSnapTypes = objectSnapTypes;
            _intermediateModelManager = intermediateModelManager;
        }

        #endregion Public Constructors

        #region Public Methods

        public void Select()
        {
            // Add the region shape to the scene
            _intermediateModelManager.AddElement(_selectionRegion);
            // The background action redraws the preview edge to the cursor between picks.
            _intermediateModelManager.SetBackgroundAction(UpdateShapePoints);
            try
            {
                // Start intermediate model manager with processing delegate
                _intermediateModelManager.Start(ProcessingDelegate);
            }
            catch (Exception) { }
            finally
            {
                // Stop intermediate model manager
                _intermediateModelManager?.Stop(true);
            }
        }
        /// <summary>
        /// Clearing the flag before the cancel means the resulting pick exception is not treated as
        /// a user close.
        /// </summary>
        public void Finish()
        {
            // Set selecting flag to false and cancel selection in Revit UIDocument
            _selecting = false;
            // Cancelling the pending PickPoint unblocks the loop so that it can see the cleared
            // flag and exit.
            WindowTools.CancelSelection();
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Interaction logic method that repeatedly picks points, handles user input, and updates the intermediate model.
        /// </summary>
        private void ProcessingDelegate()
        {
            // Continue picking points until selecting is false
            while (_selecting)
            {
                var referencedPoint = PickPoint();
                // Check if user canceled selection (Escape key)
                if (IsUserClosed)
                {
                    // Cancelling discards every point picked so far.
                    Points = new List<XYZ>();
                    _selecting = false;
                }
                else if (referencedPoint != null)
                {
                    // Add picked point to the collection of points
                    Points.Add(referencedPoint);
                    _selectionRegion?.AddPoint(referencedPoint);
                }
            }
        }

        /// <summary>
        /// Picks a snap point on the active Revit plane, with a check for plane alignment.
        /// </summary>
        /// <returns>Snap point as an XYZ object.</returns>
        private XYZ PickPoint()
        {
            try
            {
                // Pick a point on Revit active plane
                var referencedPoint = _uiDocument.Selection.PickPoint(_objectSnapTypes);

                // Check if the selected point is on the active plane
                if (!referencedPoint.Z.Equals(_sourceElevation))
                {
                    // Pick a point on Revit active plane with a ray from the selected point
                    referencedPoint = CoordinationUtils.IntersectRayWithPlane(referencedPoint, _uiDocument.ActiveGraphicalView.ViewDirection, XYZ.BasisZ, new XYZ(0, 0, _sourceElevation));
                    // No intersection happens when the view direction is parallel to the plane;
                    // the loop then just picks again.
                    if (referencedPoint == null) return null;
                    // Forces Z to the elevation, removing rounding error from the intersection.
                    referencedPoint = referencedPoint.Flat(_sourceElevation);
                }

                return referencedPoint;
            }
            catch (Exception)
            {
                // An exception after Finish comes from the programmatic cancel and is not counted
                // as a user close.
                if (_selecting) IsUserClosed = true;
            }
            return null;
        }

        /// <summary>
        /// Updates the points of the region shape based on the current mouse position.
        /// </summary>
        private void UpdateShapePoints()
        {
            // User in the process of selecting points
            if (!Points.Any()) return;

            // Check if Revit UIDocument and its active graphical view are valid
            if (!(_uiDocument?.ActiveGraphicalView?.IsValidObject ?? false)) return;

            // The UI views are taken from the manager rather than queried from Revit on this
            // background callback.
            var activeUiView = _intermediateModelManager?.UIViews?.FirstOrDefault(IsActiveUiView);
            if (!(activeUiView?.IsValidObject ?? false)) return;

            // Get the point in the 3D scene corresponding to the current mouse position
            var sceneMouse3DPoint = CoordinationUtils.TransformToRevitPoint(_document, activeUiView, new System.Windows.Point(Cursor.Position.X, Cursor.Position.Y), _sourceElevation);
            if (sceneMouse3DPoint == null) return;
            sceneMouse3DPoint = CoordinationUtils.IntersectRayWithPlane(sceneMouse3DPoint, _uiDocument.ActiveGraphicalView.ViewDirection, XYZ.BasisZ, new XYZ(0, 0, _sourceElevation));
            if (sceneMouse3DPoint == null) return;
            sceneMouse3DPoint = sceneMouse3DPoint.Flat(_sourceElevation);
            _selectionRegion?.Update(sceneMouse3DPoint);
        }

        /// <summary>
        /// Checks if the given UIView is the active one in the current document.
        /// </summary>
        private bool IsActiveUiView(UIView uiView)
        {
            // Check if the UIView's ViewId matches the document's active graphical view Id
            return uiView.ViewId.Equals(_uiDocument.ActiveGraphicalView.Id);
        }

        #endregion Private Methods
    }
}
