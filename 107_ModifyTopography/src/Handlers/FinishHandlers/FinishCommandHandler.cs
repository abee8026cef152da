/*
 * Ends the command and writes its result. It first disables updaters, drops the selection
 * subscription and restores the saved view, then works inside one transaction group named by
 * TransactionNameAfterCompletion. A cancelled command, or one whose active state is still the
 * initial state, only creates a FakeTransaction. Otherwise the active state's points are written
 * back: on version 2024 or later the recorded original toposolid is rebuilt, and in other cases
 * the topography surface is finished by the native or non-native route. The new element may then
 * be pinned, the temporary 3D view is deleted, the group is assimilated and GlobalSettings is
 * reset.
 */
using StateController = ModifyTopography.Common.Entities.StateController;
using ModifyTopographyEntities = ModifyTopography.Common.Entities.ModifyTopographyEntities;
using System;
using Autodesk.Revit.UI;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Entities.ModifyTopographyEntities;
using ModifyTopography.Common.Entities.StateController;
using ModifyTopography.Common.Settings;
using ModifyTopography.Common.Transactions;
using ModifyTopography.Events;
using ModifyTopography.Geometry;
using ModifyTopography.Extensions;
using ModifyTopography.Others;
using ModifyTopography.Selection;
using ModifyTopography.Updaters;
using ModifyTopography.Visual;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using ModifyTopography.Geometry.ToposolidCreation;

namespace ModifyTopography.Handlers.FinishHandlers
{
    internal class FinishCommandHandler :IExternalEventHandler
    {
        public static ExternalEvent Instance;
        public string GetName() => "Finish Command External Handler";
        public void Execute(UIApplication uiapp)
        {
            var flag = DocumentChecker.Validator(uiapp);
            if (!flag)
                return;

            // Updaters are disabled before anything is written, so the final edits below are made
            // with them off.
            UpdaterRegistryManager.DisableUpdaters(GlobalSettings.Document);
            SelectionHunterTab.Unsubscribe();
            try
            {
                PluginSettings.ViewNavigator?.Restore();
            }
            catch
            {
                // ignored
            }

            using (var transactionGroup = new TransactionGroup(GlobalSettings.Document))
            {
                transactionGroup.IsFailureHandlingForcedModal = false;
                transactionGroup.Start(PluginSettings.TransactionNameAfterCompletion);
                Element newElement = null;
               
                // A cancelled command and one with no step away from the initial state both leave
                // newElement null, so pinning below is skipped for them.
                if (!PluginSettings.SuccessfulCompletionCommand ||
                    StateController.ModifyTopographyStatesController.ActiveState.Id.Equals(StateController
                        .ModifyTopographyStatesController.InitialState.Id))
                {
                    // by pressing Escape button
                    var fakeTransaction = new FakeTransaction(GlobalSettings.Document);
                }
                else
                {
                     
                    // by pressing Finish button
                    var docVersion = int.Parse(GlobalSettings.Application.VersionNumber);
                    // VersionNumber is parsed as a year, for example "2024" gives 2024, which
                    // selects the branch that can rebuild a toposolid.
                    if (docVersion >= 2024)
                    {
                        // With a real toposolid id recorded, the toposolid is rebuilt; a null id
                        // or InvalidElementId falls through to the non-native surface path, even
                        // on 2024 and later.
                        if (ModifyTopographyEntities.TopoContainer.OriginalTopoSolidId != null &&
                            !ModifyTopographyEntities.TopoContainer.OriginalTopoSolidId.Equals(ElementId
                                .InvalidElementId))
                        {

                            var baseElement = GlobalSettings.Document.GetElement(ModifyTopographyEntities.TopoContainer
                                .OriginalTopoSolidId);
                            
                            // The rebuild uses the active state's interior and boundary points,
                            // with the original element as its base.
                            newElement = ToposolidRebuilder.RebuildingToposolid(
                                StateController.ModifyTopographyStatesController.ActiveState.TopoElementMT.InteriorPoints,
                                StateController.ModifyTopographyStatesController.ActiveState.TopoElementMT
                                    .BoundaryPoints, baseElement, true);

                            // When IsVariableMaterialExist holds for the base element, a warning
                            // is posted in its own transaction after the rebuild.
                            if (baseElement.IsVariableMaterialExist())
                            {
                                try
                                {
                                    // The plugin's failure handler is detached before this
                                    // transaction commits and reattached after it, so that handler
                                    // does not process the posted warning.
                                    GlobalSettings.Application.FailuresProcessing -= Failures.FailuresProcessingHandler;
                                    using (var transaction = new Transaction(GlobalSettings.Document))
                                    {
                                        var failOptions = transaction.GetFailureHandlingOptions();
                                        failOptions.SetForcedModalHandling(false);
                                        transaction.SetFailureHandlingOptions(failOptions);
                                        transaction.Start("Warning");
                                        var message = new FailureMessage(Events.Messages.FailureDefinitionId);
                                        GlobalSettings.Document.PostFailure(message);
                                        transaction.Commit();
                                    }
                                    GlobalSettings.Application.FailuresProcessing +=
                                        Failures.FailuresProcessingHandler;
                                }
                                catch (Exception)
                                {
                                    // ignored
                                }
                            }
                           
                            
                        }
                        else
                            newElement = NonNativeTopographyFunctions.FinishLoadTopographySurfaceState(
                                (TopographySurfaceMT)StateController.ModifyTopographyStatesController.ActiveState
                                .TopoElementMT, ModifyTopographyEntities.TopoContainer
                                .OriginalTopographySurface);

                    }
                    else
                    {
                        // Before 2024, only a valid surface with editable points takes the native
                        // insert path; anything else goes through the non-native finisher, which
                        // also receives the original surface.
                        if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject == true &&
                            ModifyTopographyEntities.TopoContainer.TopographySurface.ArePointsEditable)
                            newElement = TopographyFunctions.FinishInsertPoints(
                                ModifyTopographyEntities.TopoContainer.TopographySurface,
                                StateController.ModifyTopographyStatesController.ActiveState.TopoElementMT.InteriorPoints);
                        else
                            newElement = NonNativeTopographyFunctions.FinishLoadTopographySurfaceState(
                                (TopographySurfaceMT)StateController.ModifyTopographyStatesController.ActiveState
                                .TopoElementMT, ModifyTopographyEntities.TopoContainer
                                .OriginalTopographySurface);
                    }
                }

                // Pinning applies only when the option is set and a valid element came back. If
                // setting Pinned throws, only this transaction is rolled back.
                if (PluginSettings.IsPinned && newElement?.IsValidObject == true)
                {
                    using var transaction = new Transaction(GlobalSettings.Document);
                    transaction.Start("Pin element");
                    try
                    {
                        newElement.Pinned = true;
                        transaction.Commit();
                    }
                    catch
                    {
                        transaction.RollBack();
                    }
                }

                var tpsStorage = new ThirdPartyStorage(GlobalSettings.Document,false);

                // deletion of the temporary 3D view

                try
                {
                    if (GlobalSettings.Document?.IsValidObject == true &&
                        PluginSettings.TempView3D?.IsValidObject == true)
                    {
                        
                        // A transaction is started only when the document is not already
                        // modifiable, because Delete needs an open transaction; if one is already
                        // open, the delete joins it.
                        var startTransaction = new Transaction(GlobalSettings.Document);
                        if (!GlobalSettings.Document.IsModifiable)
                            startTransaction.Start("DeleteTempView3D");
                        
                        GlobalSettings.Document?.Delete(PluginSettings.TempView3D.Id);
                        if (startTransaction.HasStarted())
                            startTransaction.Commit();
                    }

                    // The reference is cleared even when the view was already invalid, but if the
                    // delete throws, the catch skips this line.
                    PluginSettings.TempView3D = null;
                }
                catch
                {
                    // ignored
                }

                // The rebuild, warning, pin and view deletion are merged into one undo entry under
                // the completion name.
                transactionGroup.Assimilate();
            }

            // GlobalSettings is reset only after the group is closed, since every step above reads
            // the document or application from it.
            GlobalSettings.Reset();
        }
    }
}
