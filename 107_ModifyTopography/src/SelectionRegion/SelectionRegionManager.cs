/*
 * Runs the interactive drawing of a selection region over the topography and turns the drawn
 * points into the grid region used while editing. DrawRegion first clears the grid and turns a 3D
 * view to look straight down at the topography. It briefly shows the work plane while unhiding
 * model groups, zooms to the element, then hands control to the external region drawing tool. The
 * outcome opens the sketch editor, discards the drawing, or builds the region through
 * SelectionRegionCreator; the last two then rebuild the grid and re-enable the window.
 * SelectionModeWindowUpdate switches the main window between its normal layout and the
 * selection-region layout.
 */
using ModifyTopographyEntities = ModifyTopography.Common.Entities.ModifyTopographyEntities;
#region Namespaces

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ModifyTopography.Builders;
using ModifyTopography.Common;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Settings;
using ModifyTopography.EditModes;
using ModifyTopography.Extensions;
using ModifyTopography.Geometry;
using ModifyTopography.SelectionRegion.EditSketch;
using ModifyTopography.UI.EditModePanels;
using ModifyTopography.UI.Tools;
using ModifyTopography.UI.Windows.Primary;
using VelveRa.SelectionRegionProviderNS;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using View = Autodesk.Revit.DB.View;
using View3D = Autodesk.Revit.DB.View3D;

#endregion

namespace ModifyTopography.SelectionRegion;

internal static class SelectionRegionManager
{
    public static void DrawRegion()
    {
        // The grid is cleared before drawing; the confirmed and cancelled paths below both call
        // CreateGrid again.
        GridBuilder.RemoveGrid();
        GridBuilder.IsGridUpdated = true;

        Element topographySurface;

        List<XYZ> selectionResult;

        if (GlobalSettings.Document.ActiveView is View3D)
        {
            // If neither topography element is valid, this newly constructed box is used as it is.
            BoundingBoxXYZ boundingBox = new();

            if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject == true)
                boundingBox = ModifyTopographyEntities.TopoContainer.TopographySurface.get_BoundingBox(null);
            else if (ModifyTopographyEntities.TopoContainer.Toposolid?.IsValidObject == true)
                boundingBox = ModifyTopographyEntities.TopoContainer.Toposolid.get_BoundingBox(null);

            // Centre of the box: Min (0,0,0) and Max (10,20,4) give (5,10,2).
            var viewPoint = (boundingBox.Min + boundingBox.Max) / 2;

            var origin = viewPoint.Flat(boundingBox.Max.Z) + XYZ.BasisZ * 1;
            // The eye is derived from the centre with Flat and the box's top Z, then lifted one
            // unit. With forward direction -Z and up direction +Y, the view looks straight down
            // onto the topography.
            var viewOrientation =
                new ViewOrientation3D(origin, XYZ.BasisY, XYZ.BasisZ.Negate());

            using (var orientTrans = new Transaction(GlobalSettings.Document))
            {
                orientTrans.Start("Set 3D view orientation");

                // An orientation failure is ignored and the transaction is still committed.
                try
                {
                    (GlobalSettings.Document.ActiveView as View3D).SetOrientation(viewOrientation);
                }
                catch
                {
                }

                orientTrans.Commit();
            }
        }

        using (var trans = new Transaction(GlobalSettings.Document))
        {
            trans.Start("Show work plane on active view");

            try
            {
                // The work plane is shown, model groups are unhidden in the active view, and the
                // work plane is hidden again, all in one transaction. Each step ignores its own
                // failure so the remaining steps still run.
                GlobalSettings.Document.ActiveView.ShowActiveWorkPlane();
            }
            catch
            {
            }

            var workPlaneGroupers = new FilteredElementCollector(GlobalSettings.Document)
                .OfCategory(BuiltInCategory.OST_IOSModelGroups)
                .ToList();

            foreach (var workPlaneGrouper in workPlaneGroupers)
                try
                {
                    GlobalSettings.Document.ActiveView.UnhideElements(new List<ElementId>
                    {
                        workPlaneGrouper.Id
                    });
                }
                catch
                {
                }

            try
            {
                GlobalSettings.Document.ActiveView.HideActiveWorkPlane();
            }
            catch
            {
            }

            trans.Commit();
        }

        // Prefers the TopographySurface when it is valid, otherwise falls back to the Toposolid.
        topographySurface = ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject == true
            ? ModifyTopographyEntities.TopoContainer.TopographySurface
            : ModifyTopographyEntities.TopoContainer.Toposolid;

        try
        {
            GlobalSettings.UIdocument.ShowElements(
                new List<ElementId>
                {
                    topographySurface.Id
                });
        }
        catch
        {
        }

        // Points collected by the drawing tool; the SelectionProvider flags read below tell
        // whether the user confirmed.
        selectionResult = SelectionProvider.StartDrawRegion(GlobalSettings.UIapplication).ToList();

        // If the command became invalid during drawing, nothing further is touched.
        if (!PluginSettings.ModifyTopographyCommandIsValid) return;

        // An unconfirmed drawing while sketch editing is active hands over to the EditSketch
        // external event; the window is left disabled here.
        if (!SelectionProvider.SelectionConfirmedByUser && SelectionRegionPanel.EditSketchActive)
        {
            PluginSettings.PrimaryWindow.IsEnabled = false;
            PluginSettings.ExternalEventRequest = EditSketchHandler.Instance.Raise();
        }
        else
        {
            PluginSettings.PrimaryWindow.IsEnabled = false;

            if (!SelectionProvider.SelectionConfirmedByUser)
            {
                // Cancelled drawing: the flags are reset, the normal layout is restored and the
                // grid is rebuilt with no new region.
                SelectionProvider.ExitSelectionRegion = false;
                SelectionProvider.SelectionConfirmedByUser = false;
                PluginSettings.IsSelectionRegionModeActive = false;
                SelectionModeWindowUpdate(false);

                GridBuilder.CreateGrid(true);
                PluginSettings.PrimaryWindow.IsEnabled = true;
                PickObjectManager.IsEnabled = true;
            }
            else
            {
                SelectionProvider.ExitSelectionRegion = false;
                SelectionProvider.SelectionConfirmedByUser = false;
                PluginSettings.IsSelectionRegionModeActive = false;
                SelectionModeWindowUpdate(false);

                // Confirmed drawing: the region is built first so that the invert flag and the
                // grid can use it. The checkbox is read only when both the region and its
                // extrusion were created.
                SelectionRegionCreator(selectionResult);
                if (EditingSettings.GridSettings.Region != null && EditingSettings.GridSettings.RegionExtrusion != null)
                    try
                    {
                        EditingSettings.GridSettings.InvertRegion =
                            PluginSettings.PrimaryWindow.checkBoxInvertRegion.IsChecked.Value;
                    }
                    catch
                    {
                    }

                GridBuilder.CreateGrid(true);

                // Checked again after the grid is rebuilt; if the command is no longer valid, the
                // window is not re-enabled.
                if (!PluginSettings.ModifyTopographyCommandIsValid)
                    return;

                PluginSettings.PrimaryWindow.IsEnabled = true;
                PickObjectManager.IsEnabled = true;
            }
        }
    }

    public static void SelectionModeWindowUpdate(bool isEnabled = false)
    {
        // The window is disabled while its controls change and re-enabled at the end on both
        // paths.
        PluginSettings.PrimaryWindow.IsEnabled = false;

        // false restores the normal layout: Edit Region shown, apply and skip hidden, all controls
        // enabled, and the edit-mode panel emptied.
        if (!isEnabled)
        {
            PluginSettings.PrimaryWindow.btnEditRegion.Visibility = Visibility.Visible;
            PluginSettings.PrimaryWindow.btnApplySelectionRegion.Visibility = Visibility.Collapsed;
            PluginSettings.PrimaryWindow.btnSkipSelectedRegion.Visibility = Visibility.Collapsed;
            PluginSettings.PrimaryWindow.Controls.ForEach(x => x.IsEnabled = true);
            PluginSettings.PrimaryWindow.stackPanelEditModePanel.Children.Clear();
        }
        else
        {
            PluginSettings.PrimaryWindow.btnEditRegion.Visibility = Visibility.Collapsed;
            PluginSettings.PrimaryWindow.btnApplySelectionRegion.Visibility = Visibility.Visible;
            PluginSettings.PrimaryWindow.btnSkipSelectedRegion.Visibility = Visibility.Visible;
            PluginSettings.PrimaryWindow.Controls.ForEach(x => x.IsEnabled = false);
            PluginSettings.PrimaryWindow.stackPanelEditModePanel.Children.Clear();
            // First throws if EditModePanels has no SelectionRegion entry, so that panel must be
            // registered before this layout is shown.
            PluginSettings.PrimaryWindow.stackPanelEditModePanel.Children.Add(EditModeManager.EditModePanels.First(x => x.Item1.Equals(EditMode.SelectionRegion)).Item2);
            PluginSettings.PrimaryWindow.stackPanelEditModePanel.IsEnabled = true;
        }

        PluginSettings.PrimaryWindow.IsEnabled = true;
    }

    public static void SelectionRegionCreator(List<XYZ> selectedPoints)
    {
        // At least three points are needed to enclose an area; fewer show the too-small message
        // and clear the region.
        if (selectedPoints.Count >= 3)
        {
            var contour = CurveFunctions.CreateRegionContour(selectedPoints, out var status);

            // Region is assigned before the status check, so on failure it is reset to null below
            // along with RegionExtrusion.
            EditingSettings.GridSettings.Region = new List<CurveLoop> { contour };

            // A non-empty status from contour creation is shown to the user unchanged. While the
            // dialog is open, closing is blocked and the window is disabled.
            if (!string.IsNullOrEmpty(status))
            {
                PrimaryWindowSettings.AllowClosingWindow = false;
                PluginSettings.PrimaryWindow.IsEnabled = false;
                TaskDialog.Show(PluginSettings.DialogTitle, status);
                PluginSettings.PrimaryWindow.IsEnabled = true;
                PrimaryWindowSettings.AllowClosingWindow = true;

                EditingSettings.GridSettings.Region = null;
                EditingSettings.GridSettings.RegionExtrusion = null;
            }
            else
            {
                try
                {
                    // The contour is projected using -ExtremeElevation and extruded upward by
                    // twice ExtremeElevation; with ExtremeElevation 100 the solid is 200 tall. The
                    // sculpting filter tests positions against this solid.
                    var profile =
                        EditingSettings.GridSettings.Region.Project(-EditingSettings.GridSettings
                            .ExtremeElevation);
                    EditingSettings.GridSettings.RegionExtrusion =
                        GeometryCreationUtilities.CreateExtrusionGeometry(profile, XYZ.BasisZ,
                            EditingSettings.GridSettings.ExtremeElevation * 2);
                }
                catch
                {
                    // If projection or extrusion throws, the translated failure message is shown
                    // and both region values are cleared, so later code sees no region.
                    PrimaryWindowSettings.AllowClosingWindow = false;
                    PluginSettings.PrimaryWindow.IsEnabled = false;
                    TaskDialog.Show(PluginSettings.DialogTitle, MLService.Translate("msgFailedToCreateRegion"));
                    PluginSettings.PrimaryWindow.IsEnabled = true;
                    PrimaryWindowSettings.AllowClosingWindow = true;
                    EditingSettings.GridSettings.Region = null;
                    EditingSettings.GridSettings.RegionExtrusion = null;
                }
            }
        }
        else
        {
            PrimaryWindowSettings.AllowClosingWindow = false;
            PluginSettings.PrimaryWindow.IsEnabled = false;
            TaskDialog.Show(PluginSettings.DialogTitle, MLService.Translate("msgTheSelectionRegionTooSmall"));
            PluginSettings.PrimaryWindow.IsEnabled = true;
            PrimaryWindowSettings.AllowClosingWindow = true;

            EditingSettings.GridSettings.Region = null;
            EditingSettings.GridSettings.RegionExtrusion = null;
        }
    }
    
}
