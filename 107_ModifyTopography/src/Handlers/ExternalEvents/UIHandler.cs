/*
 * Brings the document and UI back in line with the state controller, then routes to the handler
 * for the current edit mode. It first refreshes statistics. When the controller reports no active
 * state, it loads the active state's points back into the surface or toposolid inside an
 * assimilated group. If a sketch mesh is pending, it is removed and the state is reloaded the same
 * way; leaving mesh control also shuts down its selection, picker and updater hooks. Sculpturing,
 * and mesh control without a region, are passed on by raising their events; every other case
 * rebuilds the grid in a rolled-back group and restores the saved view.
 */
using ModifyTopographyEntities = ModifyTopography.Common.Entities.ModifyTopographyEntities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ModifyTopography.Builders;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Entities.ModifyTopographyEntities;
using ModifyTopography.Common.Entities.StateController;
using ModifyTopography.Common.Settings;
using ModifyTopography.Common.Transactions;
using ModifyTopography.EditModes;
using ModifyTopography.EditModes.MeshControlEditMode;
using ModifyTopography.Geometry;
using ModifyTopography.Handlers.ExternalEvents.EditModeHandlers;
using ModifyTopography.Selection;
using ModifyTopography.SelectionRegion;
using ModifyTopography.UI.Tools;
using ModifyTopography.UI.Windows.Primary;
using ModifyTopography.Updaters;
using ModifyTopography.Visual;

namespace ModifyTopography.Handlers.ExternalEvents
{
    internal class UIHandler : IExternalEventHandler
    {
        public static ExternalEvent Instance;
        public string GetName() => "UI External Handler";

        public void Execute(UIApplication uiapp)
        {
            // Statistics are refreshed before any check, so this happens even when the command is
            // invalid.
            TopographyFunctions.UpdateTopographyStatistics();
            
            if (PluginSettings.ModifyTopographyCommandIsValid)
            {
                // The branch below reads ActiveState.TopoElementMT, so ActiveState must be
                // non-null whenever IsActiveState returns false.
                if (!ModifyTopographyStatesController.IsActiveState())
                {
                    using (var transactionGroup = new TransactionGroup(GlobalSettings.Document))
                    {
                        transactionGroup.Start("Modify Topography Command");
                        // A surface with editable points uses the native loader, and any other
                        // surface uses the non-native loader with a cast to TopographySurfaceMT. A
                        // toposolid is cast to ToposolidMT, and these casts throw if the active
                        // state holds the other kind of element.
                        if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject == true)
                        {
                            if (ModifyTopographyEntities.TopoContainer.TopographySurface.ArePointsEditable)
                                TopographyFunctions.LoadTopographySurfaceState(ModifyTopographyStatesController
                                    .ActiveState.TopoElementMT);
                            else
                            {
                                NonNativeTopographyFunctions.LoadTopographySurfaceState((TopographySurfaceMT)ModifyTopographyStatesController
                                    .ActiveState.TopoElementMT, ModifyTopographyEntities.TopoContainer.TopographySurface);
                            }
                        }
                        else if (ModifyTopographyEntities.TopoContainer.Toposolid?.IsValidObject == true)
                            ToposolidFunctions.LoadingToposolidState((ToposolidMT)ModifyTopographyStatesController
                                .ActiveState.TopoElementMT);

                        transactionGroup.Assimilate();
                    }
                }
            }
            
            if (EditingSettings.MeshControlSettings.CurrentSketchMesh != null)
            {
                using (TransactionGroup transactionGroup = new TransactionGroup(GlobalSettings.Document))
                {
                    transactionGroup.Start("Modify Topography Command");
                    // The previous sketch mesh is removed before the state is reloaded, and both
                    // happen in the same group, so they form one undo step.
                    MeshControl.RemovePreviousSketchMesh();
                    if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject == true)
                    {
                        if (ModifyTopographyEntities.TopoContainer.TopographySurface.ArePointsEditable)
                            TopographyFunctions.LoadTopographySurfaceState(ModifyTopographyStatesController
                                .ActiveState.TopoElementMT);
                        else
                            NonNativeTopographyFunctions.LoadTopographySurfaceState((TopographySurfaceMT)ModifyTopographyStatesController
                                .ActiveState.TopoElementMT, ModifyTopographyEntities.TopoContainer.TopographySurface);
                    }
                    else if (ModifyTopographyEntities.TopoContainer.Toposolid?.IsValidObject == true)
                        ToposolidFunctions.LoadingToposolidState((ToposolidMT)ModifyTopographyStatesController
                            .ActiveState.TopoElementMT);

                    transactionGroup.Assimilate();
                }
                
                // When the current mode is no longer mesh control, its sketch mesh reference, mode
                // flag, selection subscription, picker and updaters are all shut down.
                if (!EditModeManager.CurrentEditMode.Equals(EditMode.MeshControl))
                {
                    EditingSettings.MeshControlSettings.CurrentSketchMesh = null;
                    PluginSettings.IsMeshControlModeActive = false;
                    SelectionHunterTab.Unsubscribe();
                    PickObjectManager.Close();
                    UpdaterRegistryManager.DisableUpdaters(GlobalSettings.Document);
                }
            }
           
            if (EditModeManager.CurrentEditMode.Equals(EditMode.Sculpturing))
            {
                // The flag is set before raising the event because the sculpturing handler loops
                // while it is true. Raising only queues that handler to run after this one
                // returns.
                PluginSettings.IsSculpturingModeActive = true;
                EditModeManager.GridControlsAvailability(false);
                PluginSettings.ExternalEventRequest = SculpturingModeHandler.Instance.Raise();
            }
            else
            if (EditModeManager.CurrentEditMode.Equals(EditMode.MeshControl) && EditingSettings.GridSettings.Region == null)
            {
                PluginSettings.IsMeshControlModeActive = true;
                EditModeManager.GridControlsAvailability(true);
                PluginSettings.ExternalEventRequest = MeshControlModeHandler.Instance.Raise();
            }
            else
            {
                using (TransactionGroup trGroup = new TransactionGroup(GlobalSettings.Document))
                {
                    trGroup.Start("Modify Topography Command");
                    // A failure while resetting the view boxes is ignored so the grid is still
                    // built.
                    try
                    {
                        using (Transaction transaction3D = new Transaction(GlobalSettings.Document))
                        {
                            transaction3D.Start("Reset section box");
                            PluginSettings.TempView3D.IsSectionBoxActive = false;
                            PluginSettings.TempView3D.CropBoxActive = false;
                            transaction3D.Commit();
                        }
                    }
                    catch
                    {
                        // ignored
                    }

                    // The primary window is created on first use, and statistics are refreshed
                    // again once it exists.
                    if (PluginSettings.PrimaryWindow == null)
                    {
                        PluginSettings.PrimaryWindow = new PrimaryWindow();
                        TopographyFunctions.UpdateTopographyStatistics();
                    }
                    
                    EditModeManager.GridControlsAvailability(true);
                    PluginSettings.PrimaryWindow.IsEnabled = false;
                    GridBuilder.CreateGrid(true);
                    PluginSettings.PrimaryWindow.IsEnabled = true;
                    PickObjectManager.IsEnabled = true;
                    PluginSettings.ViewNavigator = new ViewNavigator();
                    PluginSettings.ViewNavigator.Save(GlobalSettings.UIdocument);
                    // Rolling back undoes the document changes made in this group, including the
                    // box reset. The view was saved just before so the restore below can reapply
                    // it.
                    trGroup.RollBack();
                }
                
                try
                {
                    PluginSettings.ViewNavigator?.Restore();
                }
                catch
                {
                    // ignored
                }
            }
        }
    }
}
