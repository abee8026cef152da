/*
 * Runs a sketch session for an alignment through a CurveDrawerManager. The constructor builds and
 * initializes the manager, places its user controls in the drawing panel and the optional
 * additional panel, and routes the manager's callbacks into view-model flags for panel visibility
 * and undo/redo. Start copies the current alignment's control points into the selection provider
 * and runs drawing on a horizontal plane. It then reads back the resulting control points and
 * rolls back every document change made meanwhile, keeping only the returned data. Stop ends the
 * session either as cancelled or as finished.
 */
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Modes.DrawingMode.Management;
using AlignmentCreator.ViewsProcessing;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.PublicClassesNS;
using System;
using System.Collections.Generic;
using System.Linq;
using CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities.Data;
using CurveDrawerNS.Entities.SelectionProviderNS;
using CurveDrawerNS.Misc;
using AlignmentCreator.Common.UIController;

namespace AlignmentCreator.Common.Modes.DrawingMode.Data.SketchDrawer
{
    public class SketchDrawer
    {
        private Document _doc;
        private UIDocument _uidoc;
        private UIApplication _uiapp;
        private SketchDrawerOptions _options;
        private DrawingModeBySketch _drawingModeBySketch;

        public CurveDrawerManager CurveDrawerManager;

        public SketchDrawer(Document doc, DrawingModeBySketch drawingModeBySketch, SketchDrawerOptions options = null)
        {
            _doc = doc;
            _uidoc = new UIDocument(doc);
            _uiapp = _uidoc.Application;
            // A null options argument falls back to the defaults: elevation 0, no initial curves
            // and auto-start on.
            _options = options ?? new SketchDrawerOptions();

            CurveDrawerManager = new CurveDrawerManager(new CurveDrawerManagerOptions
            {
                Plugin = Plugin.AlignmentTools,
                RollbackChangesAfterSelection = false,
                ToggleButtonElementChanged = OnEnvCurveTypeOrModifyTypeChanged,
                IsUndoRedoChanged = OnIsUndoRedoChanged,
                AddSequencesManagerInitialState = _options?.AutoStart ?? false
            });

            // The manager is initialized with the application before its user controls are hosted
            // below.
            CurveDrawerManager?.Init(_uiapp);

            _drawingModeBySketch = drawingModeBySketch;
            _drawingModeBySketch.DrawingModePanel.sketchHost.Content = CurveDrawerManager.MainUserControl;

            // The additional control is attached only when the window and its grid both exist;
            // otherwise it stays unhosted.
            if (UIControlHandler.Window?.AdditionalPanelGrid != null)
                UIControlHandler.Window.AdditionalPanelGrid.Child = CurveDrawerManager.AdditionalUserControl;
        }

        /// <summary>
        /// Receives a tool type, a modify type or a bool. Panel visibility and the undo/redo flag
        /// change only while a view model exists. The flag resets to false for every input except
        /// a true bool.
        /// </summary>
        private void OnEnvCurveTypeOrModifyTypeChanged(object e)
        {
            EnvCurveType envCurveType = default;
            ModifyType modifyType = default;

            bool isUndoRedoEnabled = false;

            if (UIControlHandler.ViewModel != null)
            {
                if (e is EnvCurveType)
                {
                    envCurveType = (EnvCurveType)e;
                    // Undefined hides the additional panel; any other curve type shows it.
                    UIControlHandler.ViewModel.IsDrawingModeAdditionalPanelVisible = !envCurveType.Equals(EnvCurveType.Undefined);
                }
                else if (e is ModifyType)
                {
                    modifyType = (ModifyType)e;

                    switch (modifyType)
                    {
                        // The move, rotate and both mirror modes hide the additional panel; every
                        // other modify type shows it.
                        case ModifyType.Move or ModifyType.Rotate or ModifyType.MirrorByPicking or ModifyType.MirrorByDrawing:
                            UIControlHandler.ViewModel.IsDrawingModeAdditionalPanelVisible = false;
                            break;
                        default:
                            UIControlHandler.ViewModel.IsDrawingModeAdditionalPanelVisible = true;
                            break;
                    }
                }
                else if (e is bool)
                {
                    isUndoRedoEnabled = (bool)e;
                }
                else
                {
                    // An object that is neither a curve type, a modify type nor a bool hides the
                    // panel.
                    UIControlHandler.ViewModel.IsDrawingModeAdditionalPanelVisible = false;
                }

                if (_drawingModeBySketch?.DrawingModeBySketchViewModel != null)
                {
                    // For example, a ModifyType.Move input both hides the panel and sets this flag
                    // to false.
                    _drawingModeBySketch.DrawingModeBySketchViewModel.IsUndoRedoEnabled = isUndoRedoEnabled;
                }
            }
        }

        private void OnIsUndoRedoChanged(object e)
        {
            // Only a pair of two bools is accepted; the first sets undo and the second sets redo.
            // Any other input, or a missing view model, changes nothing.
            if (_drawingModeBySketch?.DrawingModeBySketchViewModel != null && e is (bool isUndoEnabled, bool isRedoEnabled))
            {
                _drawingModeBySketch.DrawingModeBySketchViewModel.IsUndoEnabled = isUndoEnabled;
                _drawingModeBySketch.DrawingModeBySketchViewModel.IsRedoEnabled = isRedoEnabled;
            }
        }

        public List<ControlPointData> Start()
        {
            List<ControlPointData> alignmentToolsData = new List<ControlPointData>();

            using (TransactionGroup tg = new TransactionGroup(_doc))
            {
                tg.Start("DrawCurve");

                try
                {
                    alignmentToolsData = new List<ControlPointData>();

                    // If there is no current alignment or it has no control points, the provider
                    // receives an empty list.
                    AlignmentStructure alignmentStructure = _drawingModeBySketch?.GetEnvAlignment()?.Structure;

                    if (alignmentStructure?.ControlPoints?.Any() == true)
                    {
                        foreach (var controlPoint in alignmentStructure.ControlPoints)
                        {
                            // Curve settings are converted from the point's curve parameters when
                            // they exist. A default CurveSettings is used when the parameters are
                            // missing or the conversion returns null.
                            var controlPointData = new ControlPointData
                            {
                                Position = controlPoint.Position,
                                CurveSettings = (controlPoint?.CurveParameters != null ? TriangleMeshCache.ToCurveSettings(controlPoint.CurveParameters) : null) ?? new CurveDrawerNS.Entities.Data.CurveSettings()
                            };

                            alignmentToolsData.Add(controlPointData);
                        }
                    }

                    CurveDrawerManager?.CurveDrawerSelectionProvider?.SetAlignmentToolsData(alignmentToolsData);

                    // The drawing plane is horizontal, with normal Z and origin at the option's
                    // elevation; an elevation of 10 gives a plane through (0, 0, 10).
                    CurveDrawingResult curveDrawingResult = CurveDrawerManager?.CurveDrawerSelectionProvider?.Start(_uiapp, _options.IniCurves, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.BasisZ * _options.Elevation));

                    // Falls back to an empty list when the manager or provider is missing or no
                    // result is returned.
                    alignmentToolsData = CurveDrawerManager?.CurveDrawerSelectionProvider?.GetAlignmentToolsResult() ?? new List<ControlPointData>();
                }
                catch (Exception)
                {
                }
                finally
                {
                    // The view state is saved before the rollback and restored after it, so the
                    // user's view is reapplied once the group's changes are undone.
                    ViewNavigator viewNavigator = new ViewNavigator();
                    viewNavigator.Save(_uidoc);

                    // Undoes every transaction committed inside the group during drawing; only the
                    // list returned below carries the outcome out.
                    tg.RollBack();

                    viewNavigator.Restore();
                }
            }

            return alignmentToolsData;
        }

        /// <summary>
        /// A cancelled stop calls StopDrawing; any other stop calls StopAfterFinish.
        /// </summary>
        public void Stop(bool isCancelled)
        {
            if (isCancelled)
            {
                CurveDrawerManager?.CurveDrawerSelectionProvider?.StopDrawing();
            }
            else
            {
                CurveDrawerManager?.CurveDrawerSelectionProvider?.StopAfterFinish();
            }
        }
    }
}
