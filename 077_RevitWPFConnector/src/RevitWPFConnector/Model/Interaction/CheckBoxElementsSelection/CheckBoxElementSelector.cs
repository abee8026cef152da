using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using RevitWPFConnector.Common;
using RevitWPFConnector.Common.Extensions;
using RevitWPFConnector.Common.Hooks;
using RevitWPFConnector.IntermediateModel.UI.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;

namespace RevitWPFConnector.Model.Interaction.CheckBoxElementsSelection
{
    /// <summary>
    /// A class that encapsulates the logic for selecting Revit elements using checkboxes.
    /// </summary>
    public class CheckBoxElementSelector
    {
        #region Private Fields

        /// <summary>
        /// List of Revit elements that can be selected using the checkboxes.
        /// </summary>
        private List<Element> _sourceElements = new List<Element>();

        /// <summary>
        /// The Revit document containing the elements to be selected.
        /// </summary>
        private Document _document;

        /// <summary>
        /// The Revit UIDocument associated with the Revit document.
        /// </summary>
        private UIDocument _uiDocument;

        /// <summary>
        /// Configuration options for the CheckBox element selection.
        /// </summary>
        private CheckBoxElementSelectorOptions _options;

        /// <summary>
        /// The window containing the checkbox elements.
        /// </summary>
        private IntermediateWindowViewport3DX _intermediateWindow;

        /// <summary>
        /// The overlay that manages the checkbox elements.
        /// </summary>
        private CheckBoxOverlay _controller;

        /// <summary>
        /// Manages keyboard hooks for Tab key functionality.
        /// </summary>
        private KeyboardHookManager _keyboardHookManager;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckBoxElementSelector"/> class using the specified parameters.
        /// </summary>
        /// <param name="intermediateWindow">The window containing the checkbox elements.</param>
        /// <param name="sourceElements">The Revit elements to be selected using the checkboxes.</param>
        /// <param name="options">Configuration options for the CheckBox element selection.</param>
        public CheckBoxElementSelector(
            IntermediateWindowViewport3DX intermediateWindow,
            IEnumerable<Element> sourceElements,
            CheckBoxElementSelectorOptions options = null)
        {
            // The first element supplies the document, so the sequence must not be empty, or First
            // throws.
            _document = sourceElements.First().Document;
            _uiDocument = new UIDocument(_document);
            _intermediateWindow = intermediateWindow;
            _sourceElements = sourceElements.ToList();
            _options = options ?? new CheckBoxElementSelectorOptions();
            // Options are resolved to a non-null default before the overlay is built from them.
            _controller = new CheckBoxOverlay(intermediateWindow, _sourceElements, _options);
            _keyboardHookManager = new KeyboardHookManager();
            // Tab cycles the checked-box index in the overlay while the hook is registered.
            _keyboardHookManager.SetTabAction(_controller.RotateCheckedBoxIndex);
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Registers the Tab key hook.
        /// </summary>
        public void RegisterTab()
        {
            // Tab is hooked in both the Revit main window and the overlay window, so it cycles no
            // matter which one has focus.
            _keyboardHookManager?.Register(new List<IntPtr>()
            {
                Autodesk.Windows.ComponentManager.ApplicationWindow,
                new WindowInteropHelper(_intermediateWindow).Handle
            });
        }

        /// <summary>
        /// Unregisters the Tab key hook.
        /// </summary>
        public void UnregisterTab()
        {
            _keyboardHookManager?.Unregister();
        }

        /// <summary>
        /// Starts the process of picking a Revit object and stops after picking.
        /// </summary>
        public void Start()
        {
            RegisterTab();
            try
            {
                // Picking with ObjectType.Nothing blocks Revit's UI thread until the user cancels,
                // which keeps the overlay interactive meanwhile. Cancelling throws, and that is
                // swallowed so Stop still runs.
                _uiDocument.Selection.PickObject(ObjectType.Nothing);
            }
            catch (Exception)
            {
            }
            // Stop runs on both normal return and cancellation, so the Tab hook never outlives the
            // pick.
            Stop();
        }

        /// <summary>
        /// Stops the operation and hides windows.
        /// </summary>
        public void Stop()
        {
            UnregisterTab();
            try
            {
                // Hiding may fail once the windows have been torn down; failures are ignored so
                // that the unregistration above still counts.
                _controller?.HideCheckedBoxIndex();
            }
            catch { }
        }

        /// <summary>
        /// Gets a list of selected Revit elements.
        /// </summary>
        /// <returns>A list of selected Revit elements.</returns>
        public List<Element> GetSelectedElements()
        {
            try
            {
                // May return null when there is no controller, while a failure returns an empty
                // list.
                return _controller?.GetSelected();
            }
            catch { }
            return new List<Element>();
        }

        /// <summary>
        /// Marks all source elements as selected.
        /// </summary>
        public void SelectAll()
        {
            _controller?.SelectAll();
        }

        /// <summary>
        /// Gets the dictionary mapping CheckBox controls to associated Revit elements.
        /// </summary>
        /// <returns>A dictionary of CheckBoxes and their associated Revit elements.</returns>
        public Dictionary<System.Windows.Controls.CheckBox, Element> GetCheckBoxes()
        {
            return _controller?.GetCheckBoxes();
        }

        /// <summary>
        /// Updates the positions of the CheckBoxes in response to changes like zooming in Revit.
        /// </summary>
        public void UpdateCheckBoxPositions()
        {
            // Validates the active view in the Revit document
            if (!(_uiDocument?.ActiveGraphicalView?.IsValidObject ?? false) ||
                _uiDocument.ActiveGraphicalView is ViewSheet ||
                _uiDocument.ActiveGraphicalView is ViewSchedule ||
                _uiDocument.ActiveGraphicalView is TableView ||
                (_uiDocument.ActiveGraphicalView is View3D view3d && view3d.IsPerspective))
            {
                // Sheets, schedules, tables and perspective 3D views have no zoom corners that map
                // linearly to the screen, so all checkboxes are hidden.
                HideControls();
                return;
            }

            // Retrieves the active UIView in Revit
            var activeUiView = _uiDocument.GetOpenUIViews().FirstOrDefault(IsActiveUiView);
            // The UIView for the active view may be missing or invalid while views are being
            // switched.
            if (!(activeUiView?.IsValidObject ?? false))
            {
                HideControls();
                return;
            }

            // Gets the window rectangle of the active UIView
            var activeUiViewWindowRectangle = activeUiView.GetWindowRectangle().ToRect(true);

            // Initializes the zoomCorners list
            IList<XYZ> zoomCorners = new List<XYZ>();
            // GetZoomCorners can throw for some views; with an empty list no positions are updated
            // but the indexes are still refreshed.
            try
            {
                // Attempts to get the zoom corners of the active UIView
                zoomCorners = activeUiView.GetZoomCorners();
            }
            catch
            {
            }

            // Updates the positions of the CheckBoxes
            if (zoomCorners.Any())
            {
                for (var i = 0; i < _sourceElements.Count; i++)
                {
                    if (_sourceElements[i]?.IsValidObject ?? false)
                    {
                        // Retrieves the bounding box of the source element
                        var activeBoundingBoxXyz = _sourceElements[i].get_BoundingBox(_uiDocument.ActiveGraphicalView);
                        // Falls back to the model bounding box when the element has none in the
                        // active view.
                        activeBoundingBoxXyz ??= _sourceElements[i].get_BoundingBox(null);

                        // If the bounding box is null, hide the CheckBox for the element and continue to the next element
                        if (activeBoundingBoxXyz == null)
                        {
                            _controller?.SetVisibility(_sourceElements[i].Id, false);
                            continue;
                        }

                        // Retrieves the cordinates of the barycenter
                        var barycenterPoint = activeBoundingBoxXyz.Min.Add(activeBoundingBoxXyz.Max).Multiply(0.5);

                        // Transforms the barycenter point to the screen point
                        var screenPoint = CoordinationUtils.TransformToScreenPoint(zoomCorners,
                            activeUiViewWindowRectangle, _uiDocument.ActiveGraphicalView, barycenterPoint);

                        // Checks if the calculated screen point is inside the active UIView's window rectangle
                        if (activeUiViewWindowRectangle.SetOffsetInside(_controller.GetWidth(_sourceElements[i].Id), _controller.GetHeight(_sourceElements[i].Id)).IsInsideRectangle(screenPoint))
                        {
                            // Every element after the first is shifted by one pixel on both axes,
                            // so stacked boxes at the same center stay slightly apart.
                            if (i >= 1)
                            {
                                // To make sure that the checkboxes do not overlap, translate the next checkboxes
                                var yOffset = 1;
                                screenPoint = new System.Windows.Point(screenPoint.X + yOffset, screenPoint.Y + yOffset);
                            }

                            _controller?.SetPosition(_sourceElements[i].Id, screenPoint);
                            _controller?.SetVisibility(_sourceElements[i].Id, true);
                        }
                        else
                        {
                            _controller?.SetVisibility(_sourceElements[i].Id, false);
                        }
                    }
                }
            }

            // Runs after the visibility changes so that the Tab order reflects only the boxes
            // shown now.
            _controller?.UpdateCheckedTextBlockIndexes();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Hides all checkboxes for the source Revit elements by setting their visibility to false.
        /// </summary>
        private void HideControls()
        {
            for (var i = 0; i < _sourceElements.Count; i++)
            {
                if (_sourceElements[i]?.IsValidObject ?? false)
                {
                    _controller?.SetVisibility(_sourceElements[i].Id, false);
                }
            }
        }

        /// <summary>
        /// Determines whether the given Revit UIView is the active graphical view.
        /// </summary>
        /// <param name="uiView">The Revit UIView to be checked.</param>
        /// <returns>True if the UIView is the active graphical view, false otherwise.</returns>
        private bool IsActiveUiView(UIView uiView)
        {
            // Check if the UIView's ViewId matches the document's active graphical view Id
            return uiView.ViewId.Equals(_uiDocument.ActiveGraphicalView.Id);
        }

        #endregion Private Methods
    }
}
