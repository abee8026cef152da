/*
 * Brings control back from sketch editing. It unregisters the floor updater, checks the document
 * and command, deletes any temp floor and shows the main window. A captured SketchProfile becomes
 * the grid region, together with a solid extrusion of it. It then resets the selection-region
 * flags, reads InvertRegion from the window, rebuilds the grid, and re-enables the window and
 * picking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ModifyTopography.Builders;
using ModifyTopography.Common;
using ModifyTopography.Common.Settings;
using ModifyTopography.Extensions;
using ModifyTopography.Others;
using ModifyTopography.UI.Tools;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using VelveRa.SelectionRegionProviderNS;
using Transaction = Autodesk.Revit.DB.Transaction;

namespace ModifyTopography.SelectionRegion.EditSketch
{
    internal class TakeoverEditModeHandler : IExternalEventHandler
    {
        public static ExternalEvent Instance;

        public void Execute(UIApplication uiapp)
        {
            #region Delete Top Updater For Floor

            // Unregistering comes before the validity checks, so the updater is removed even when
            // the handler returns early.
            try
            {
                UpdaterRegistry.UnregisterUpdater(HookCreationFloorUpdater.UpdaterId);
            }
            catch (Exception)
            {
            }

            #endregion

            var documentIsValid = DocumentChecker.Validator(uiapp);
            if (!documentIsValid) return;

            if (!PluginSettings.ModifyTopographyCommandIsValid) return;

            #region Delete Temp Floor

            try
            {
                if (EditSketchHandler.TempFloor != null && EditSketchHandler.TempFloor.IsValidObject)
                {
                    using (var trans = new Transaction(GlobalSettings.Document))
                    {
                        trans.Start("Delete temp floor");
                        GlobalSettings.Document.Delete(new List<ElementId> { EditSketchHandler.TempFloor.Id });
                        trans.Commit();
                    }
                }
            }
            catch
            {
            }

            #endregion

            PluginSettings.PrimaryWindow.Show();

            // With no captured profile, or an empty one, Region keeps the value it already had.
            if (EditSketchHandler.SketchProfile != null && EditSketchHandler.SketchProfile.Any())
            {
                try
                {
                    EditingSettings.GridSettings.Region = EditSketchHandler.SketchProfile;
                    var regions = EditingSettings.GridSettings.Region
                        .Select(x => x.TranslateToZ(-EditingSettings.GridSettings.ExtremeElevation)).ToList();

                    // The loops are passed through TranslateToZ with -ExtremeElevation, then
                    // extruded along +Z by twice ExtremeElevation; with ExtremeElevation 50 the
                    // solid is 100 deep.
                    EditingSettings.GridSettings.RegionExtrusion = GeometryCreationUtilities.CreateExtrusionGeometry(regions, XYZ.BasisZ,
                        EditingSettings.GridSettings.ExtremeElevation * 2);
                }
                catch
                {
                    // On any failure the user is told, and both Region and RegionExtrusion are
                    // cleared together.
                    TaskDialog.Show(PluginSettings.DialogTitle, MLService.Translate("msgFailedToCreateRegion"));
                    EditingSettings.GridSettings.Region = null;
                    EditingSettings.GridSettings.RegionExtrusion = null;
                }
            }

            #region Set/Update Settings

            SelectionProvider.ExitSelectionRegion = false;
            SelectionProvider.SelectionConfirmedByUser = false;

            PluginSettings.IsSelectionRegionModeActive = false;

            if (EditingSettings.GridSettings.Region != null)
            {
                try
                {
                    // IsChecked.Value throws when the check state is null; the catch then keeps
                    // the previous InvertRegion.
                    EditingSettings.GridSettings.InvertRegion =
                        PluginSettings.PrimaryWindow.checkBoxInvertRegion.IsChecked.Value;
                }
                catch
                {
                }
            }

            #endregion

            GridBuilder.CreateGrid(true);

            PluginSettings.PrimaryWindow.IsEnabled = true;
            PickObjectManager.IsEnabled = true;
        }

        public string GetName()
        {
            return nameof(TakeoverEditModeHandler);
        }
    }
}
