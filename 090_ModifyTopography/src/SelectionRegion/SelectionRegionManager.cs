/*
 * Drives the selection-region step of the topography tool: it prepares the view, lets the user
 * draw through SelectionProvider, and turns the picked points into the Region and RegionExtrusion
 * stored in EditingSettings.GridSettings. DrawRegion removes the grid, orients a 3D view to look
 * down on the topography, unhides generic annotations, and reveals the topography before calling
 * StartDrawRegion. Depending on whether the user confirmed and whether edit-sketch mode is on, it
 * raises EditSketchHandler, restores the window with the region unchanged, or calls
 * SelectionRegionCreator and rebuilds the grid. SelectionModeWindowUpdate switches the primary
 * window's buttons and panel between entering and leaving the mode.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using ModifyTopography.Builders;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Settings;
using ModifyTopography.EditModes;
using ModifyTopography.Extensions;
using ModifyTopography.Geometry;
using ModifyTopography.UI.EditModePanels;
using ModifyTopography.UI.Tools;
using ModifyTopography.UI.Windows.Primary;
using ModifyTopography.Common;
using ModifyTopography.SelectionRegion.EditSketch;
using VelveRa.SelectionRegionProviderNS;

namespace ModifyTopography.SelectionRegion
{
    internal static class SelectionRegionManager
    {
        public static void DrawRegion()
        {
            GridBuilder.RemoveGrid();
            GridBuilder.IsGridUpdated = true;

            Element topography = null;

            //-------- Focus on the model  
            if (GlobalSettings.Document.ActiveView is View3D)
            {
                //create bbox 
                BoundingBoxXYZ bbox = new BoundingBoxXYZ();
                // Uses the surface's box when it is valid, otherwise the toposolid's; if neither
                // is valid, bbox stays the newly constructed box.
                if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject == true)
                    bbox = ModifyTopographyEntities.TopoContainer.TopographySurface
                        .get_BoundingBox(null);
                else if (ModifyTopographyEntities.TopoContainer.Toposolid?.IsValidObject == true)
                    bbox = ModifyTopographyEntities.TopoContainer.Toposolid
                        .get_BoundingBox(null);

                XYZ center = (bbox.Min + bbox.Max) / 2;
                // The eye is built from the box center and bbox.Max.Z, then moved one internal
                // unit up along Z.
                XYZ eye = center.Flat(bbox.Max.Z) + XYZ.BasisZ * 1;

                // The arguments are eye, up direction and forward direction, so the view looks
                // straight down (-Z) with project Y pointing up on screen.
                var currentView = new ViewOrientation3D(eye, XYZ.BasisY, XYZ.BasisZ.Negate());
                using (var t = new Transaction(GlobalSettings.Document))
                {
                    t.Start("Set 3D view orientation");
                    try { (GlobalSettings.Document.ActiveView as View3D)
                        .SetOrientation(currentView); }
                    catch
                    {
                        // ignored
                    } //SetOrientation can create exception if initial target is set to zero
                    t.Commit();
                }
            }

            //Unhide generic annotations on active view
            using (var t = new Transaction(GlobalSettings.Document))
            {
                // One transaction shows the work plane, unhides each generic annotation, then
                // hides the work plane again; each step has its own catch so one failure does not
                // stop the others.
                t.Start("Show work plane on active view");
                try
                {
                    GlobalSettings.Document.ActiveView.ShowActiveWorkPlane();
                }
                catch
                {
                    // ignored
                } //ShowActiveWorkPlane can create exception if initial target is set to zero

                // Collects across the whole document, not just the view, and may include element
                // types, which is why each unhide is wrapped separately.
                var l = new FilteredElementCollector(GlobalSettings.Document)
                    .OfCategory(BuiltInCategory.OST_GenericAnnotation).ToList();

                foreach (var e in l)
                    try
                    {
                        GlobalSettings.Document.ActiveView.UnhideElements(new List<ElementId> { e.Id });
                    }
                    catch
                    {
                        // ignored
                    }

                try
                {
                    GlobalSettings.Document.ActiveView.HideActiveWorkPlane();
                }
                catch
                {
                    // ignored
                }

                t.Commit();
            }

            //Show Topo
            topography = ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject == true
                ? ModifyTopographyEntities.TopoContainer.TopographySurface
                : ModifyTopographyEntities.TopoContainer.Toposolid;

            //Reveal   
            try
            {
                // If neither topography element exists, topography is null and the resulting
                // exception is swallowed here.
                GlobalSettings.UIdocument.ShowElements(new List<ElementId> { topography.Id });
            }
            catch
            {
                // ignored
            }

            // start selection
            var selectedPoints =
                SelectionProvider.StartDrawRegion(GlobalSettings.UIapplication).ToList();
            // The command can become invalid while the user draws; in that case the window is left
            // as it is.
            if (!PluginSettings.ModifyTopographyCommandIsValid) return;

            //Restore
            if (!SelectionProvider.SelectionConfirmedByUser && SelectionRegionPanel.EditSketchActive)
            {
                // A cancelled draw while edit-sketch is active hands off to EditSketchHandler; the
                // window stays disabled and the picked points are dropped.
                PluginSettings.PrimaryWindow.IsEnabled = false;
                PluginSettings.ExternalEventRequest = EditSketchHandler.Instance.Raise();
            }
            else
            {
                PluginSettings.PrimaryWindow.IsEnabled = false;

                // Plain cancel: reset the flags, leave the mode's UI, and rebuild the grid with
                // the existing Region untouched.
                if (!SelectionProvider.SelectionConfirmedByUser)
                {
                    SelectionProvider.ExitSelectionRegion = false;
                    SelectionProvider.SelectionConfirmedByUser = false;
                    PluginSettings.IsSelectionRegionModeActive = false;
                    SelectionModeWindowUpdate(false);

                    GridBuilder.CreateGrid(true);

                    PluginSettings.PrimaryWindow.IsEnabled = true;
                    PickObjectManager.IsEnabled = true;
                    return;
                }

                //Create contour
                SelectionProvider.ExitSelectionRegion = false;
                SelectionProvider.SelectionConfirmedByUser = false;
                PluginSettings.IsSelectionRegionModeActive = false;
                SelectionModeWindowUpdate(false);

                // Either stores a new Region and RegionExtrusion, or shows a dialog and clears
                // both.
                SelectionRegionCreator(selectedPoints);

                //if Region is already draw by user then --> Check invert condition again 
                if (EditingSettings.GridSettings.Region != null && EditingSettings.GridSettings.RegionExtrusion != null)
                    try
                    {
                        // IsChecked is a nullable bool; if it is null, .Value throws and
                        // InvertRegion keeps its old value.
                        var invert = PluginSettings.PrimaryWindow.checkBoxInvertRegion.IsChecked;
                        EditingSettings.GridSettings.InvertRegion = invert.Value;
                    }
                    catch
                    {
                        // ignored
                    }

                GridBuilder.CreateGrid(true);
                // If the command became invalid while the grid was built, the window stays
                // disabled.
                if (!PluginSettings.ModifyTopographyCommandIsValid) return;

                PluginSettings.PrimaryWindow.IsEnabled = true;
                PickObjectManager.IsEnabled = true;
                return;
            } // end else
        } //end drawer

        /// <summary>
        /// false exits the mode and true enters it; the window is disabled during the switch and
        /// enabled again at the end in both cases.
        /// </summary>
        public static void SelectionModeWindowUpdate(bool isEnabled)
        {
            PluginSettings.PrimaryWindow.IsEnabled = false;

            if (isEnabled == false) // Exit
            {
                // Exit shows the edit button, hides Apply and Skip, re-enables every control, and
                // empties the edit-mode panel.
                PluginSettings.PrimaryWindow.btnEditRegion.Visibility = Visibility.Visible;
                PluginSettings.PrimaryWindow.btnApplySelectionRegion.Visibility = Visibility.Collapsed;
                PluginSettings.PrimaryWindow.btnSkipSelectedRegion.Visibility = Visibility.Collapsed;

                PluginSettings.PrimaryWindow.Controls.ForEach(x =>
                    x.IsEnabled = true);

                PluginSettings.PrimaryWindow.stackPanelEditModePanel.Children.Clear();
            }
            else  // Entry
            {
                // Entry reverses this and loads the SelectionRegion panel from
                // EditModeManager.EditModePanels; First throws if no such panel is listed.
                PluginSettings.PrimaryWindow.btnEditRegion.Visibility = Visibility.Collapsed;
                PluginSettings.PrimaryWindow.btnApplySelectionRegion.Visibility = Visibility.Visible;
                PluginSettings.PrimaryWindow.btnSkipSelectedRegion.Visibility = Visibility.Visible;

                PluginSettings.PrimaryWindow.Controls.ForEach(x =>
                    x.IsEnabled = false);

                PluginSettings.PrimaryWindow.stackPanelEditModePanel.Children.Clear();
                PluginSettings.PrimaryWindow.stackPanelEditModePanel.Children.Add(
                    EditModeManager.EditModePanels.First(x => x.Item1.Equals(EditMode.SelectionRegion)).Item2);
                PluginSettings.PrimaryWindow.stackPanelEditModePanel.IsEnabled = true;
            }

            PluginSettings.PrimaryWindow.IsEnabled = true;
        }

        public static void SelectionRegionCreator(List<XYZ> selectedPoints)
        {
            // At least three points are needed for a region; fewer, including none, takes the
            // too-small branch at the end.
            if (selectedPoints.Count >= 3)
            {
                //Create contour
                var contour = selectedPoints.CreateRegionContour(out var message);
                // Region is set before validation, so every failure path below must reset it.
                EditingSettings.GridSettings.Region = new List<CurveLoop> {contour};

                //if message = "" --> the selectedPoints are valid, 
                //if not --> unvalid region! Reset grid setting region to avoid error later !
                if (!string.IsNullOrEmpty(message))
                {
                    // The window is disabled and closing is blocked while the modal dialog is
                    // open, then both are restored; the same pattern is used around every dialog
                    // here.
                    PrimaryWindowSettings.AllowClosingWindow = false;
                    PluginSettings.PrimaryWindow.IsEnabled = false;
                    TaskDialog.Show(PluginSettings.DialogTitle, message);
                    PluginSettings.PrimaryWindow.IsEnabled = true;
                    PrimaryWindowSettings.AllowClosingWindow = true;

                    // Clearing both fields makes later grid building see no region rather than a
                    // half-built one.
                    EditingSettings.GridSettings.Region = null;
                    EditingSettings.GridSettings.RegionExtrusion = null;
                }
                else
                {
                    //create region extrusion shape
                    try
                    {
                        //project section
                        var profile =
                            EditingSettings.GridSettings.Region.Project(-EditingSettings.GridSettings.ExtremeElevation);
                        // The extrusion is 2×ExtremeElevation tall along +Z from the projected
                        // profile, for example 1000 when ExtremeElevation is 500.
                        EditingSettings.GridSettings.RegionExtrusion = GeometryCreationUtilities.CreateExtrusionGeometry(
                            profile, XYZ.BasisZ, EditingSettings.GridSettings.ExtremeElevation * 2);
                    }
                    catch
                    {
                        // A failure in either projecting or extruding shows the failure message
                        // and clears the region the same way as an invalid contour.
                        PrimaryWindowSettings.AllowClosingWindow = false;
                        PluginSettings.PrimaryWindow.IsEnabled = false;
                        TaskDialog.Show(PluginSettings.DialogTitle,
                            MLService.Translate("msgFailedToCreateRegion"));
                        PluginSettings.PrimaryWindow.IsEnabled = true;
                        PrimaryWindowSettings.AllowClosingWindow = true;

                        EditingSettings.GridSettings.Region = null;
                        EditingSettings.GridSettings.RegionExtrusion = null;
                    }
                } //end else
            } //end if
            else
            {
                // With 0, 1 or 2 points the user gets the too-small message and both region fields
                // are cleared.
                PrimaryWindowSettings.AllowClosingWindow = false;
                PluginSettings.PrimaryWindow.IsEnabled = false;
                TaskDialog.Show(PluginSettings.DialogTitle,
                    MLService.Translate("msgTheSelectionRegionTooSmall"));
                PluginSettings.PrimaryWindow.IsEnabled = true;
                PrimaryWindowSettings.AllowClosingWindow = true;

                EditingSettings.GridSettings.Region = null;
                EditingSettings.GridSettings.RegionExtrusion = null;
            } //end invalid selected points
        }
    }
}
