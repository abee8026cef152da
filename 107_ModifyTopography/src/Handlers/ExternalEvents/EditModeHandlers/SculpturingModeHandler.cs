/*
 * Drives sculpturing mode as a loop, with each pass opening a transaction group, switching off the
 * temporary 3D view's section and crop boxes, and running one sculpting session. If the mode is
 * still active after the session, the current surface or toposolid is recorded as a new
 * sculpturing state, the points preview is deleted and the group is assimilated. Otherwise the
 * group is rolled back, with the view saved before and restored after. After the loop ends, the
 * region preview is deleted and the visuals for the current edit mode are refreshed.
 */
using ModifyTopographyEntities = ModifyTopography.Common.Entities.ModifyTopographyEntities;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using ModifyTopography.Builders;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Entities.ModifyTopographyEntities;
using ModifyTopography.Common.Entities.StateController;
using ModifyTopography.Common.Settings;
using ModifyTopography.Common.Transactions;
using ModifyTopography.EditModes;
using ModifyTopography.EditModes.SculpturingEditMode;
using ModifyTopography.Others;
using ModifyTopography.Visual;

namespace ModifyTopography.Handlers.ExternalEvents.EditModeHandlers
{
    internal class SculpturingModeHandler :IExternalEventHandler
    {
        public static ExternalEvent Instance;
        public string GetName() => "Sculpturing Mode External Handler";
        public void Execute(UIApplication uiapp)
        {
            var flag = DocumentChecker.Validator(uiapp);
            if (!flag)
                return;
            
            if (PluginSettings.ModifyTopographyCommandIsValid)
            {

                // The grid is removed once, before the loop, not on each pass.
                GridBuilder.RemoveGrid();
                // The loop starts a new session on each pass while the flag is set. It ends when
                // the flag is cleared, or returns early if the command becomes invalid, which also
                // skips the clean-up after the loop.
                while (PluginSettings.IsSculpturingModeActive)
                {
                    if (!PluginSettings.ModifyTopographyCommandIsValid)
                    {
                        return;
                    }

                    using (var transactionGroup = new TransactionGroup(GlobalSettings.Document))
                    {
                        transactionGroup.Start("Modify Topography Command");
                        // The box reset is committed in its own transaction inside the group, so
                        // it is kept if the group is assimilated and undone if it is rolled back.
                        using (Transaction transaction3D = new Transaction(GlobalSettings.Document))
                        {
                            transaction3D.Start("Reset section box on Temp View 3D");
                            PluginSettings.TempView3D.IsSectionBoxActive = false;
                            PluginSettings.TempView3D.CropBoxActive = false;
                            transaction3D.Commit();
                        }
                        SculpturingModeManager.StartSculpturingMode();

                        // add new element state with Mode, Toposolid or TopographySurface type 
                        if (PluginSettings.IsSculpturingModeActive)
                        {
                            ModifyTopographyEntities.TopoElementMT topoElementMT = null;
                            // The surface takes priority over the toposolid; if neither is valid,
                            // the state holds null.
                            if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject == true)
                                topoElementMT = new TopographySurfaceMT(ModifyTopographyEntities.TopoContainer
                                    .TopographySurface);
                            else if (ModifyTopographyEntities.TopoContainer.Toposolid?.IsValidObject == true)
                                topoElementMT = new ToposolidMT(ModifyTopographyEntities.TopoContainer.Toposolid);

                            var newState = new ModifyTopographyState(EditMode.Sculpturing, topoElementMT);
                            ModifyTopographyStatesController.Add(newState);
                            
                            // Failures while deleting the points preview are swallowed so the
                            // state just added is still assimilated.
                            try
                            {
                                using (var transaction = new Transaction(GlobalSettings.Document))
                                {
                                    transaction.Start("Delete points preview");
                                    if (EditingSettings.SculpturingSettings.PointsPreview?.IsValidObject == true)
                                            GlobalSettings.Document.Delete(new List<ElementId>()
                                            {
                                                EditingSettings.SculpturingSettings.PointsPreview.Id
                                            });
                                    transaction.Commit();
                                }
                            }
                            catch
                            {
                                // ignored
                            }

                            // This pass, including the box reset and preview deletion, becomes a
                            // single undo entry.
                            transactionGroup.Assimilate();
                        }
                        else
                        {
                            // This branch runs only when the flag is already false, so it is the
                            // last pass. The rollback discards the session's changes, and the view
                            // saved just before is restored afterwards.
                            PluginSettings.ViewNavigator = new ViewNavigator();
                            PluginSettings.ViewNavigator.Save(GlobalSettings.UIdocument);
                            transactionGroup.RollBack();
                            PluginSettings.ViewNavigator?.Restore();
                        }
                    }
                }

                // The region preview is deleted once, after all passes. Its transaction commits
                // even if the delete throws.
                if (EditingSettings.SculpturingSettings.RegionPreview?.IsValidObject == true)
                {
                    using (var transaction = new Transaction(GlobalSettings.Document))
                    {
                        transaction.Start("Modify Topography Command");
                        try
                        {
                            GlobalSettings.Document.Delete(new List<ElementId>()
                            {
                                EditingSettings.SculpturingSettings.RegionPreview.Id
                            });
                        }
                        catch
                        {
                            // ignored
                        }

                        transaction.Commit();
                    }
                }

                // If the command has become invalid, the visual refresh is skipped.
                if (!PluginSettings.ModifyTopographyCommandIsValid)
                {
                    return;
                }
                
                PluginSettings.PrimaryWindow.IsEnabled = false;
                // The window stays disabled while the visuals for the current edit mode are
                // rebuilt.
                EditModeManager.ChangeVisualForCurrentEditMode(EditModeManager.CurrentEditMode, true);
                PluginSettings.PrimaryWindow.IsEnabled = true;
            }
        }
    }
}
