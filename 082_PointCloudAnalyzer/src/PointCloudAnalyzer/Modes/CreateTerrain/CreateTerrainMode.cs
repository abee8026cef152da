/*
 * Runs the interactive mode that lets the user bound part of a point cloud and builds terrain
 * surfaces from the points sampled inside that bound. The bound is either a box around the cloud
 * or a drawn polygon extruded over the cloud's height. Start resets the selection state, then
 * GetSelection shows the current shape through an IntermediateModelManager. That manager's
 * callback, FileAndSelectionManager, blocks in a pick loop until EscSentProgrammatically is set.
 * The public flags tell that loop and GetSelection whether to draw, apply or drop a polygon, or to
 * extract. The chosen shape becomes SessionState.SelectedSolid, TopographyBuilder samples points,
 * and surfaces are created inside one TransactionGroup that is rolled back if any created element
 * is invalid.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PointCloudAnalyzer.Analysis;
using PointCloudAnalyzer.PointCloudToTopography.Entities.Settings.Enums;
using PointCloudAnalyzer.PointCloudToTopography.Handlers;
using PointCloudAnalyzer.PointCloudToTopography.UI;
using PointCloudAnalyzer.States;
using PointCloudAnalyzer.UI.Panels;
using PointCloudAnalyzer.Views;
using RevitWPFConnector.IntermediateModel.Management;
using RevitWPFConnector.Model.Common;
using RevitWPFConnector.Model.Interaction.RegionSelection;
using RevitWPFConnector.Model.Shapes;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;
using View = Autodesk.Revit.DB.View;

namespace PointCloudAnalyzer.Modes.CreateTerrain
{
    public partial class CreateTerrainMode : UIMode
    {
        #region Private
        private Document _doc;
        private UIDocument _uidoc;
        private CreateTerrainPanel _panel;
        private PointCloudAnalysis _analysis;
        #endregion

        #region Public
        /// <summary>
        /// Defaults used when the panel values can't be read; Start overwrites them from the panel
        /// before sampling.
        /// </summary>
        public bool Filtering = true;
        public int ReduceMode = 0;
        public int MaximumNumberOfPointsInTopo = 10000;

        #region Select Region
        /// <summary>
        /// Polygon picker whose Points become _selectionRegion once applied, and whose IsUserClosed
        /// value is copied into _IsPointCloudInstanceRegion.
        /// </summary>
        public RegionSelector _regionSelector;
        private IntermediateModelManager _selectionRegionManager = null;
        /// <summary>
        /// True after a region-pick session whose selector reported IsUserClosed; GetSelection then
        /// clears it and shows the next shape without applying the polygon.
        /// </summary>
        private bool _IsPointCloudInstanceRegion = false;
        /// <summary>
        /// Polygon vertices in model space; when empty, GetSelection shows the box selector over
        /// the point cloud's bounding box instead of an extruded region.
        /// </summary>
        public List<XYZ> _selectionRegion = new List<XYZ>();
        /// <summary>
        /// Cached bounding box of the point cloud. It also supplies the base Z and height for
        /// RegionExtrude, so it is kept until SetDefaultSelectionVariables clears it.
        /// </summary>
        private BoundingBoxXYZ _boundingBox = null;
        public bool IsStartSelectionRegion = false;
        public bool ApplyRegion = false;
        public bool ResetRegion = false;
        #endregion
        /// <summary>
        /// Must be true when the selection loop ends, or Start returns without building anything.
        /// </summary>
        public bool ExtractTerrain = false;

        /// <summary>
        /// The document comes from the analysed point cloud instance, so the mode works in the
        /// document that owns the cloud; the panel gets a reference back to this mode.
        /// </summary>
        public CreateTerrainMode(PointCloudAnalysis pointCloudAnalysis)
        {
            _doc = pointCloudAnalysis.PointCloudInstance.Document;
            _uidoc = new UIDocument(_doc);
            _analysis = pointCloudAnalysis;
            _panel = new CreateTerrainPanel(this);
        }

        public UIModes GetUIModeDefinition()
        {
            return UIModes.CreateTerrainMode;
        }

        public void SetUIPanel()
        {
            UIControlHandler.ViewModel?.SetModePanel(_panel);
        }
        #endregion

        #region Process
        /// <summary>
        /// Clears every selection flag, the polygon and the cached box so each Start begins with
        /// the box selector, and resets the analysis search-area diameter.
        /// </summary>
        private void SetDefaultSelectionVariables()
        {
            _boundingBox = null;
            _IsPointCloudInstanceRegion = false;
            IsStartSelectionRegion = false;
            ApplyRegion = false;
            ResetRegion = false;
            ExtractTerrain = false;
            _selectionRegion = new List<XYZ>();
            _analysis?.ResetSearchAreaDiameterValue();
        }

        public void Start()
        {
            try
            {
                SetDefaultSelectionVariables();
                SetUIPanel();

                // Blocks until the user leaves the selection loop; returns the last shape shown,
                // or null when the window closes or another mode becomes active.
                var isSelectionValid = GetSelection();
                // Without an extract request, or when the window is closing or the mode changed,
                // nothing is built; the finally block still shows or closes the window.
                if (!ExtractTerrain || UIControlHandler.IsClosing || isSelectionValid == null || !UIControlHandler.ActiveMode.Equals(GetUIModeDefinition()))
                    return;

                switch (isSelectionValid)
                {
                    // A box selection becomes a solid through BoxSolid with 0.1; a null box result
                    // leaves no selected solid.
                    case ParallelepipedSelector parallelepipedSelector:
                        _boundingBox = parallelepipedSelector?.GetResult();
                        SessionState.SelectedSolid = _boundingBox != null ? GeometryExtensions.BoxSolid(_boundingBox, 0.1) : null;
                        break;
                    case RegionExtrude regionExtrude:
                        SessionState.SelectedSolid = regionExtrude?.GetResult();
                        break;
                }

                // While the modal warning is up, the window is disabled and can't close;
                // afterwards both are restored and the mode falls back to None.
                if (SessionState.SelectedSolid == null)
                {
                    UIControlHandler.Window.AllowClosing = false;
                    UIControlHandler.Window.IsEnabled = false;

                    TaskDialog.Show(Localizer.Translate("Warning"), Localizer.Translate("WarningThereIsNoSelectRegion"));

                    UIControlHandler.Window.AllowClosing = true;
                    UIControlHandler.Window.IsEnabled = true;

                    if (UIControlHandler.ActiveMode.Equals(GetUIModeDefinition()))
                        UIControlHandler.ActiveMode = UIModes.None;
                    return;
                }

                // Hidden during the build; the outer finally either shows it again or closes it.
                try
                { UIControlHandler.Window?.Hide(); }
                catch (Exception) { }

                // If the text isn't an integer, the parse throws and MaximumNumberOfPointsInTopo
                // keeps its previous value, while the two earlier assignments stand.
                try
                {
                    Filtering = _panel.confirmCheckBox.IsChecked.Value;
                    ReduceMode = _panel.topoModeComboBox.SelectedIndex;
                    MaximumNumberOfPointsInTopo = int.Parse(_panel.maxPointsTextBox.Text.Trim());
                }
                catch (Exception) { }

                // Reset before the call so a flag left by an earlier run can't decide this one;
                // when the builder sets it, Start returns without creating surfaces.
                TopographyBuilder.LastSucceeded = false;
                var result = TopographyBuilder.ComputeSamplePoints(_analysis, Filtering, ReduceMode, MaximumNumberOfPointsInTopo);
                if (TopographyBuilder.LastSucceeded)
                    return;


                // Fewer than three sampled points end the mode with a warning.
                if (result.Count < 3)
                {
                    TaskDialog.Show(Localizer.Translate("Warning"), Localizer.Translate("WarningThereAre3PointsToTopo"));
                    if (UIControlHandler.ActiveMode.Equals(GetUIModeDefinition()))
                        UIControlHandler.ActiveMode = UIModes.None;
                    return;
                }

                // *********************** Select TopoType and Level ***********************
                if (int.Parse(_doc.Application.VersionNumber) >= 2024)
                {
                    // For Revit version numbers of 2024 and up, the user picks a level and a
                    // toposolid type. The dialog opens only when both lists are non-empty;
                    // otherwise IsOk is forced false and the mode ends.
                    var window = new ToposolidOptionsWindow(_doc);
                    if (!window.Levels.Any())
                    {
                        TaskDialog.Show(Localizer.Translate("Warning"), Localizer.Translate("WarningThereIsNoAvailableLevel"));
                        window.IsOk = false;
                    }
                    else if (!window.ToposolidTypes.Any())
                    {
                        TaskDialog.Show(Localizer.Translate("Warning"), Localizer.Translate("WarningThereIsNoAvailableToposolidTypes"));
                        window.IsOk = false;
                    }
                    else
                        window.ShowDialog();

                    if (window.IsOk)
                    {
                        try
                        {
                            SessionState.TargetLevel = window.GetSelectedLevel();
                            SessionState.TargetElementType = window.GetSelectedToposolidType();
                        }
                        catch (Exception) { }
                    }
                    else
                    {
                        if (UIControlHandler.ActiveMode.Equals(GetUIModeDefinition()))
                            UIControlHandler.ActiveMode = UIModes.None;
                        return;
                    }

                    // IsValidObject != true also catches null, so a level or type that was never
                    // set or has been deleted ends the mode here.
                    if (SessionState.TargetLevel?.IsValidObject != true || SessionState.TargetElementType?.IsValidObject != true)
                    {
                        if (UIControlHandler.ActiveMode.Equals(GetUIModeDefinition()))
                            UIControlHandler.ActiveMode = UIModes.None;
                        return;
                    }
                }

                // All creation transactions run inside one group, so they either merge into one
                // undo step or roll back together.
                var transactionGroup = new TransactionGroup(_doc);
                try
                {
                    transactionGroup.Start(Localizer.Translate("TransactionCreateToposolid"));

                    // Integer division: 25000 points with a maximum of 10000 gives a split of 2,
                    // which is passed with the maximum to the builder.
                    var split = result.Count / MaximumNumberOfPointsInTopo;
                    var toposolidList = TopographyBuilder.CreateTopographySurfaces(_doc, result, split, MaximumNumberOfPointsInTopo);

                    // A single invalid element fails the whole group.
                    if (toposolidList.Any(p => p.IsValidObject != true))
                    {
                        UIControlHandler.Window.AllowClosing = false;
                        UIControlHandler.Window.IsEnabled = false;
                        TaskDialog.Show(Localizer.Translate("Warning"), Localizer.Translate("TopographyMessageFailedToCreateToposolid"));
                        UIControlHandler.Window.AllowClosing = true;
                        UIControlHandler.Window.IsEnabled = true;

                        if (UIControlHandler.ActiveMode.Equals(GetUIModeDefinition()))
                            UIControlHandler.ActiveMode = UIModes.None;

                        // The current view is saved before the rollback and restored after it.
                        var viewNav = new ViewNavigator();
                        viewNav.Save(_uidoc);
                        transactionGroup.RollBack();
                        viewNav.Restore();
                        return;
                    }

                    // Records a state under the transaction's name, then merges the group's
                    // transactions into a single undo entry.
                    StatesManager.Add(Localizer.Translate("TransactionCreateToposolid"));
                    transactionGroup.Assimilate();

                    if (UIControlHandler.ActiveMode.Equals(GetUIModeDefinition()))
                        UIControlHandler.ActiveMode = UIModes.None;
                }
                finally
                {
                    // Runs after either the rollback or the assimilate, and also when an exception
                    // leaves the group open.
                    transactionGroup.Dispose();
                }
            }
            catch (Exception) { }
            finally
            {
                // IsFinish decides whether the window closes, or is shown again with the handler
                // instance raised for the next action.
                if (UIControlHandler.Window.IsFinish)
                {
                    try
                    { UIControlHandler.Window?.Close(); }
                    catch (Exception) { }
                }
                else
                {
                    try
                    {
                        UIControlHandler.Window?.Show();
                        UIControlHandler.Instance?.Raise();
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Clears the flag so a later pick loop doesn't stop at once.
        /// </summary>
        public void Stop()
        {
            UIControlHandler.EscSentProgrammatically = false;
        }

        /// <summary>
        /// Runs as the manager's callback. It keeps Revit in a pick that selects nothing,
        /// restarting after each cancel, until EscSentProgrammatically is set. It then consumes the
        /// flag and acts on one pending request: starting a polygon pick, or dropping the current
        /// polygon.
        /// </summary>
        private void FileAndSelectionManager()
        {
            while (!UIControlHandler.EscSentProgrammatically)
            {
                if (_uidoc != null)
                    GeometryExtensions.EnsureActiveView(_uidoc);
                try
                { _uidoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Nothing); }
                catch { }
            }
            UIControlHandler.EscSentProgrammatically = false;

            if (UIControlHandler.IsClosing)
                return;

            if (IsStartSelectionRegion)
            {
                IsStartSelectionRegion = false;
                StartSelectionRegion();
                // Copied so GetSelection skips applying the polygon after this session.
                _IsPointCloudInstanceRegion = _regionSelector.IsUserClosed;
            }
            else if (ResetRegion && _selectionRegion.Any())
            {
                ResetRegion = false;
                _selectionRegion = new List<XYZ>();
                // Acted on only when a polygon exists; the polygon is emptied and the running
                // display session is stopped.
                _selectionRegionManager?.Stop(true);
            }
        }

        /// <summary>
        /// Checks a picked polygon in plan. Points are flattened to Z = 0 and passed to
        /// CollapseByGroup with 3, and at least three must remain. They must form a closed loop
        /// that extrudes by 1 along Z; any exception from building the lines or the extrusion
        /// counts as invalid.
        /// </summary>
        private bool IsSelectRegionValid(List<XYZ> currentList)
        {
            try
            {
                currentList = GeometryExtensions.CollapseByGroup(currentList.Select(p => new XYZ(p.X, p.Y, 0)), 3);
                if (currentList.Count < 3)
                    return false;

                var loop = new CurveLoop();
                for (var i = 0; i < currentList.Count; i++)
                {
                    // The last edge wraps back to the first point: with 4 points the edges are
                    // 0-1, 1-2, 2-3 and 3-0.
                    var next = i.Equals(currentList.Count - 1) ? 0 : i + 1;
                    loop.Append(Line.CreateBound(currentList[i], currentList[next]));
                }
                var loops = new List<CurveLoop> { loop };
                var solid = GeometryCreationUtilities.CreateExtrusionGeometry(loops, XYZ.BasisZ, 1);
                return solid != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Each pass shows one shape, the box or the extruded polygon, and waits in the manager. It
        /// repeats after an apply request or an IsUserClosed session and ends on any other exit.
        /// </summary>
        private RevitWPFConnectorShape GetSelection()
        {
            RevitWPFConnectorShape result = null;
            while (true)
            {
                if (!_selectionRegion.Any())
                {
                    if (_boundingBox == null)
                    {
                        // Uses the bounding box in the active view first, and falls back to the
                        // element's model bounding box when the view gives none.
                        _boundingBox = _analysis.PointCloudInstance.get_BoundingBox(_uidoc.ActiveGraphicalView);
                        if (_boundingBox == null)
                            _boundingBox = _analysis.PointCloudInstance.get_BoundingBox(null);
                    }
                    result = new ParallelepipedSelector(_uidoc, _boundingBox);
                    _selectionRegionManager = new IntermediateModelManager(_uidoc, false);
                    _selectionRegionManager?.AddElement(result);
                }
                else
                {
                    // The polygon is extruded up from the cached box's bottom Z by the box height
                    // and drawn with translucent filled faces.
                    result = new RegionExtrude(_uidoc, _selectionRegion, _boundingBox.Min.Z, Math.Abs(_boundingBox.Max.Z - _boundingBox.Min.Z),
                          new RegionExtrudeOptions() { FillFaces = true, FaceColor = new Color4(1, 0.65f, 0, 0.15f) });
                    _selectionRegionManager = new IntermediateModelManager(_uidoc, false);
                    _selectionRegionManager?.AddElement(result);
                }

                // Panel buttons are toggled by whether a polygon exists.
                _panel?.SelectionRegionButtons(_selectionRegion.Any());

                // Blocks until FileAndSelectionManager returns.
                _selectionRegionManager?.Start(FileAndSelectionManager);

                if (UIControlHandler.IsClosing || !UIControlHandler.ActiveMode.Equals(GetUIModeDefinition()))
                    return null;

                // *** Region selection ***
                if (_IsPointCloudInstanceRegion)
                    _IsPointCloudInstanceRegion = false;
                else if (ApplyRegion)
                {
                    // Shapes are cleared and the flag consumed. The polygon is kept only if
                    // IsSelectRegionValid accepts it, and either way the loop shows the next
                    // shape.
                    _selectionRegionManager?.ResetShapes();
                    ApplyRegion = false;
                    if (!IsSelectRegionValid(_regionSelector.Points))
                    {
                        UIControlHandler.Window.AllowClosing = false;
                        UIControlHandler.Window.IsEnabled = false;
                        TaskDialog.Show(Localizer.Translate("Warning"), Localizer.Translate("WarningNotValidRegion"));
                        UIControlHandler.Window.IsEnabled = true;
                        UIControlHandler.Window.AllowClosing = true;
                    }
                    else
                        _selectionRegion = _regionSelector.Points;
                }
                else break;
            }
            // The last shape shown, whose GetResult gives Start the box or solid.
            return result;
        }
        #endregion
    }
}
