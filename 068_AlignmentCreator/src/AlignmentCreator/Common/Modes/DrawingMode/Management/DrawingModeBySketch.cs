/*
 * Runs an interactive sketch session that draws or redraws an alignment in Revit. Start loads the
 * active alignment state, shows the sketch panel, and hands control to a SketchDrawer inside a
 * transaction group. Unless the previous mode was the default mode, the drawer is seeded with the
 * existing control lines. The returned control points become a new or updated alignment structure,
 * which is recorded as a new state, and the UI is then switched to edit mode, or back to default
 * mode when a fresh sketch yields fewer than two points. All document changes made inside the
 * group are rolled back at the end, and the active view is saved before the rollback and restored
 * after it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.Core;
using AlignmentCreator.Common.Modes.Core.Handles;
using AlignmentCreator.Common.Modes.DrawingMode.Data.SketchDrawer;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Common.States.AlignmentStates;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Geometry.Curves;
using AlignmentCreator.MVVM.ViewModels.DrawingModeViewModels;
using AlignmentCreator.MVVM.Views.UserControls.Panels.DrawingModeNS;
using AlignmentCreator.ViewsProcessing;
using CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using VertexPoint = AlignmentCreator.Common.Modes.EditMode.Data.Profile.VertexPoint; // the tool's vertex point, not the curve drawer's

namespace AlignmentCreator.Common.Modes.DrawingMode.Management
{
    public class DrawingModeBySketch : IAlignmentMode
    {
        private Document _doc;
        private UIDocument _uIDoc;
        private EnvAlignment _envAlignment;

        public SketchDrawer SketchDrawer;
        public DrawingModeBySketchPanel DrawingModePanel;
        public DrawingModeBySketchViewModel DrawingModeBySketchViewModel;

        /// <summary>
        /// The view model receives this mode instance and becomes the panel's DataContext, so the
        /// panel binds to it.
        /// </summary>
        public DrawingModeBySketch(Document doc)
        {
            _doc = doc;
            _uIDoc = new UIDocument(doc);
            DrawingModePanel = new DrawingModeBySketchPanel();
            DrawingModeBySketchViewModel = new DrawingModeBySketchViewModel(doc, this);
            DrawingModePanel.DataContext = DrawingModeBySketchViewModel;
        }

        /// <summary>
        /// This mode uses no gizmo arrows or vertex handles, so both getters return null.
        /// </summary>
        public GizmoArrows GetGizmoArrows() => null;

        public VertexHandles GetVertexHandles() => null;

        public EnvAlignment GetEnvAlignment() => _envAlignment;

        public UIAlignmentModes GetUIModeDefinition() => UIAlignmentModes.DrawingMode;

        public void LoadEnvAlignment(EnvAlignment envAlignment) => _envAlignment = envAlignment;

        public void SetUIPanel(UserControl panel)
        {
            // Does nothing when no view model has been set yet.
            UIControlHandler.ViewModel?.SetModePanel(panel, false);
        }

        public void Start()
        {
            // There may be no active state, which leaves _envAlignment null.
            LoadEnvAlignment(AlignmentStatesManager.ActiveState?.EnvAlignment);
            SetUIPanel(DrawingModePanel);

            // This is true only when a previous mode exists and it is the default mode; a null
            // anywhere in the chain gives false through the comparison with true.
            bool isDefaultModeCondition = UIControlHandler.HandlerInstance?.PreviousUIMode?.GetUIModeDefinition().Equals(UIAlignmentModes.DefaultMode) == true;
            using (TransactionGroup transactionGroup = new TransactionGroup(_doc))
            {
                transactionGroup.Start("Pencil SketchDrawer");
                // The preview flag is saved here so that the finally block can restore it whatever
                // the sketch outcome.
                bool isPreviewing = PreviewShapes.IsPreviewing;

                try
                {
                    // The tool window is disabled while the user sketches and re-enabled in
                    // finally, even if an exception is thrown.
                    if (UIControlHandler.Window != null)
                        UIControlHandler.Window.IsEnabled = false;

                    PreviewShapes.IsPreviewing = false;
                    PreviewShapes.Update(_doc, _envAlignment, true);

                    // The level elevation of the active view sets the height at which the sketch
                    // is drawn.
                    double elevation = GetElevation();
                    List<Curve> iniCurves = new List<Curve>();
                    // When coming from a mode other than the default mode, the flat lines of the
                    // existing control lines seed the drawer, and null lines are dropped. From the
                    // default mode the drawer auto-starts with no initial curves.
                    if (!isDefaultModeCondition && _envAlignment?.Structure?.ControlLines != null)
                        iniCurves = _envAlignment.Structure.ControlLines.Select(x => (Curve)x.FlatLine).Where(x => x != null).ToList();
                    SketchDrawerOptions sketchDrawerOptions = new SketchDrawerOptions { Elevation = elevation, IniCurves = iniCurves, AutoStart = isDefaultModeCondition };
                    SketchDrawer = new SketchDrawer(_doc, this, sketchDrawerOptions);
                    var cpsData = SketchDrawer?.Start();

                    if (!isDefaultModeCondition)
                    {
                        // Outside the default mode, a sketch with fewer than two points leaves the
                        // alignment unchanged, but the UI still moves to edit mode.
                        if (cpsData.Count >= 2)
                            CreateOrUpdateEnvAlignment(cpsData, isDefaultModeCondition);

                        UIControlHandler.ActiveMode = UIAlignmentModes.EditMode;
                        // The mode switch is applied by setting ActiveMode and then queuing an
                        // external event request.
                        AlignmentSetup.SetExternalEventRequest(UIControlHandler.Instance.Raise());
                    }
                    else
                    {
                        // A fresh sketch from the default mode with fewer than two points creates
                        // nothing and returns to the default mode.
                        if (cpsData.Count < 2)
                        {
                            UIControlHandler.ActiveMode = UIAlignmentModes.DefaultMode;
                            AlignmentSetup.SetExternalEventRequest(UIControlHandler.Instance.Raise());
                        }
                        else
                        {
                            CreateOrUpdateEnvAlignment(cpsData, isDefaultModeCondition);
                            UIControlHandler.ActiveMode = UIAlignmentModes.EditMode;
                            AlignmentSetup.SetExternalEventRequest(UIControlHandler.Instance.Raise());
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.PrintError();
                }
                finally
                {
                    if (UIControlHandler.Window != null)
                        UIControlHandler.Window.IsEnabled = true;
                    PreviewShapes.IsPreviewing = isPreviewing;
                }

                // Rolling back the group discards every document change made during sketching. The
                // active view is saved before the rollback and restored after it, so the user's
                // view is put back.
                ViewNavigator viewNavigator = new ViewNavigator();
                viewNavigator.Save(_uIDoc);
                transactionGroup.RollBack();
                viewNavigator.Restore();
            }
        }

        public void Stop()
        {

        }

        /// <summary>
        /// Returns the project elevation of the active graphical view's level, or 0 when there is
        /// no valid view or the view's LevelId does not resolve to a valid Level.
        /// </summary>
        private double GetElevation() => _uIDoc?.ActiveGraphicalView?.IsValidObject == true &&
            _doc.GetElement(_uIDoc.ActiveGraphicalView.LevelId) is Level level &&
            level?.IsValidObject == true ? level.ProjectElevation : 0;

        /// <summary>
        /// Needs at least two points, and outside the default mode it also needs an existing
        /// structure. The result is added as a new state tagged EditSketch, and it then becomes
        /// this mode's current alignment.
        /// </summary>
        private void CreateOrUpdateEnvAlignment(IList<ControlPointData> cpsData, bool isDefaultModeCondition = false)
        {
            try
            {
                if (cpsData.Count < 2) return;
                if (_envAlignment?.Structure == null && !isDefaultModeCondition) return;

                // Working on clones means the alignment held by the previous state is not
                // modified.
                EnvAlignment newEnvAlignment = _envAlignment?.Clone();
                AlignmentStructure alignmentStructure = newEnvAlignment?.Structure?.Clone();

                if (alignmentStructure == null)
                    alignmentStructure = new AlignmentStructure(cpsData);

                // In the default mode the structure is used as it stands: the clone of the
                // existing one if there is one, otherwise the one built from the points. In other
                // modes the points are rebuilt against the old structure so that its elevations
                // carry over.
                newEnvAlignment.Structure = isDefaultModeCondition ? alignmentStructure : CreateAlignmentDataFromControlPoints(cpsData, alignmentStructure);
                newEnvAlignment?.Structure?.RebuildAlignment();

                AlignmentStatesManager.Add(_doc, new AlignmentState(newEnvAlignment, AlignmentGeometryOperations.EditSketch));
                _envAlignment = newEnvAlignment;
            }
            catch (Exception ex)
            {
                ex.PrintError();
            }
        }

        /// <summary>
        /// Builds a structure from the sketched points and transfers elevations from the old
        /// structure. If anything throws, the old structure is returned unchanged.
        /// </summary>
        private AlignmentStructure CreateAlignmentDataFromControlPoints(IList<ControlPointData> cpsData, AlignmentStructure oldAlignmentStructure)
        {
            try
            {
                bool normalSketch = true;
                // If the sketch starts at the old end or ends at the old start, it was drawn in
                // the opposite direction. The points are reversed so that indices and stations run
                // the same way as in the old structure.
                if (cpsData.First().Position.IsAlmostEqualTo(oldAlignmentStructure.ControlPoints.Last().Position) ||
                    cpsData.Last().Position.IsAlmostEqualTo(oldAlignmentStructure.ControlPoints.First().Position)) normalSketch = false;
                if (!normalSketch) cpsData = cpsData.Reverse().ToList();

                AlignmentStructure resultAlignmentStructure = new AlignmentStructure(cpsData);
                // With equal control point counts, elevations are copied index by index. When the
                // new and old control points fall into none of the three cases below, the new
                // vertices keep the elevations the constructor gave them.
                if (resultAlignmentStructure.ControlPoints.Count.Equals(oldAlignmentStructure.ControlPoints.Count))
                {
                    for (int i = 0; i < resultAlignmentStructure.ControlPoints.Count; i++)
                    {
                        ControlPoint oldControlPoint = oldAlignmentStructure.ControlPoints[i];
                        ControlPoint newControlPoint = resultAlignmentStructure.ControlPoints[i];

                        // The old vertices share one place, so the first vertex's Z is applied to
                        // every new vertex.
                        if (oldControlPoint.BaseVertexPointsInSamePlace)
                        {
                            double baseElevation = oldControlPoint?.BaseVertexPoints?.FirstOrDefault().Position?.Z ?? 0;
                            newControlPoint.BaseVertexPoints?.ForEach(f => f.SetElevation(baseElevation));
                        }
                        else if (!oldControlPoint.BaseVertexPointsInSamePlace && !newControlPoint.BaseVertexPointsInSamePlace &&
                            oldControlPoint.BaseVertexPoints.Count.Equals(newControlPoint.BaseVertexPoints.Count))
                        {
                            // Both control points have separate vertices in equal number, so each
                            // Z is copied to the vertex at the same index.
                            for (int j = 0; j < oldControlPoint.BaseVertexPoints.Count; j++)
                            {
                                var elevation = oldControlPoint?.BaseVertexPoints[j]?.Position?.Z ?? 0;
                                newControlPoint.BaseVertexPoints[j].SetElevation(elevation);
                            }
                        }
                        else if (!oldControlPoint.BaseVertexPointsInSamePlace && newControlPoint.BaseVertexPointsInSamePlace)
                        {
                            // The old control point has separate vertices but the new one does
                            // not, so the old control point's single elevation is used for all new
                            // vertices.
                            double baseElevation = oldControlPoint?.GetElevation() ?? 0;
                            newControlPoint.BaseVertexPoints?.ForEach(f => f.SetElevation(baseElevation));
                        }
                    }
                }
                else
                {
                    // The point counts differ, so the start and end elevations come from the old
                    // structure's first and last vertices, falling back to the Z of the first
                    // sketched point, then 0.
                    double sY = oldAlignmentStructure?.ControlPoints?.FirstOrDefault()?.BaseVertexPoints?.FirstOrDefault().Position?.Z ?? cpsData?.FirstOrDefault()?.Position?.Z ?? 0;
                    double eY = oldAlignmentStructure?.ControlPoints?.LastOrDefault()?.BaseVertexPoints?.LastOrDefault().Position?.Z ?? cpsData?.FirstOrDefault()?.Position?.Z ?? 0;

                    // Setting Start ControlPoint
                    ControlPoint startControlPoint = resultAlignmentStructure.ControlPoints.FirstOrDefault();
                    startControlPoint?.BaseVertexPoints?.ForEach(f => f.SetElevation(sY));

                    // Setting End ControlPoint
                    ControlPoint endControlPoint = resultAlignmentStructure.ControlPoints.LastOrDefault();
                    endControlPoint?.BaseVertexPoints?.ForEach(f => f.SetElevation(eY));

                    List<VertexPoint> allVps = resultAlignmentStructure.GetAllVertexPoints();
                    foreach (VertexPoint vp in allVps)
                    {
                        // Interpolates linearly by station. For example, with sY = 10, eY = 20,
                        // TrajectoryLength = 100 and Station = 25, the result is 10 + 0.25 × 10 =
                        // 12.5.
                        double newElv = sY + (vp.Station / resultAlignmentStructure.TrajectoryLength) * (eY - sY);
                        vp.SetElevation(newElv);
                    }
                }

                return resultAlignmentStructure;
            }
            catch (Exception ex)
            {
                ex.PrintError();
            }

            return oldAlignmentStructure;
        }
    }
}
