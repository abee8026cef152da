/*
 * Runs on Revit's external-event thread to put a selection region into sketch editing. Execute
 * checks the command state and deletes any leftover temporary floor. It then sets the active
 * view's sketch plane on the lowest level and registers HookCreationFloorUpdater on floor geometry
 * changes. With no stored region it posts the Plan command and raises TakeoverEditModeHandler.
 * With a region it builds a temporary floor from it, selects that floor, and chains Idling, timer
 * and DocumentChanged handlers that send key shortcuts and later raise TakeoverEditModeHandler;
 * the static fields carry the event, the floor and the captured profile between these callbacks
 * and the updater.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Settings;
using ModifyTopography.Others;
using ModifyTopography.UI.Tools;
using ShortcutManager.ShortcutOrganiserNS;
using ModifyTopography.Extensions;
using ModifyTopography.Common;
using ModifyTopography.UI.Windows.Primary;
using ModifyTopography.Builders;

namespace ModifyTopography.SelectionRegion.EditSketch
{
    internal class EditSketchHandler : IExternalEventHandler
    {
        /// <summary>
        /// Raised from SelectionRegionManager.DrawRegion so that Execute runs where the Revit API
        /// is available.
        /// </summary>
        public static ExternalEvent Instance;
        /// <summary>
        /// Cleared at the start of every Execute and filled by HookCreationFloorUpdater with one
        /// CurveLoop per loop of the edited floor sketch.
        /// </summary>
        public static List<CurveLoop> SketchProfile = null;
        /// <summary>
        /// Floor built from the stored region; the next Execute deletes it if it is still a valid
        /// element.
        /// </summary>
        public static Floor TempFloor;

        public string GetName() => "EditSketchHandler";

        public void Execute(UIApplication uiapp)
        {
            //-------- Validation check  
            var valid = DocumentChecker.Validator(uiapp);
            if (!valid)
                return;

            if (!PluginSettings.ModifyTopographyCommandIsValid) return;
            
            //Delete last temp floor
            try
            {
                // IsValidObject skips a floor that is already gone, for example one deleted by the
                // updater; any other failure in the delete transaction is swallowed.
                if (TempFloor != null && TempFloor.IsValidObject)
                    using (var t = new Transaction(GlobalSettings.Document))
                    {
                        t.Start("Delete temp floor");
                        GlobalSettings.Document.Delete(new List<ElementId> { TempFloor.Id });
                        t.Commit();
                    }
            }
            catch
            {
                // ignored
            }//already deleted 

            // Reset so that a profile captured by an earlier edit cannot be read as the result of
            // this one.
            SketchProfile = null;
            // Lowest level by ProjectElevation, used for both the sketch plane and the temporary
            // floor; with no levels this is null.
            var level = new FilteredElementCollector(GlobalSettings.Document)
                .OfClass(typeof(Level))
                .Cast<Level>()
                .OrderBy(x => x.ProjectElevation)
                .FirstOrDefault();

            try
            {
                using (var t = new Transaction(GlobalSettings.Document))
                {
                    t.Start("Set view sketch plane");
                    GlobalSettings.Document.ActiveView.SketchPlane =
                        SketchPlane.Create(GlobalSettings.Document, level!.Id);
                    t.Commit();
                }
            }
            catch (Exception)
            {
                // Any failure here, including a null level dereferenced by level!.Id, ends Execute
                // before the updater is registered or the window is hidden.
                return;
            }

            try
            {
                // The trigger fires on geometry changes to any Floor in the document; registration
                // errors are swallowed so the rest of Execute still runs.
                HookCreationFloorUpdater.Instance = new HookCreationFloorUpdater(GlobalSettings.Document);
                UpdaterRegistry.RegisterUpdater(HookCreationFloorUpdater.Instance,
                    GlobalSettings.Document);
                UpdaterRegistry.AddTrigger(HookCreationFloorUpdater.UpdaterId, GlobalSettings.Document,
                    new ElementClassFilter(typeof(Floor)), Element.GetChangeTypeGeometry());
                UpdaterRegistry.EnableUpdater(HookCreationFloorUpdater.UpdaterId);
            }
            catch (Exception)
            {
                // ignored
            }

            GridBuilder.RemoveGrid();
            PluginSettings.PrimaryWindow.Hide();
            
            //------------------ Region is not initially provided by user ------------------
            if (EditingSettings.GridSettings.Region == null)
            {
                // Switch view to plan for enhance experience
                var id = RevitCommandId.LookupPostableCommandId(PostableCommand.Plan);
                // PostCommand only queues the Plan command, which runs after this handler returns;
                // TakeoverEditModeHandler is then raised without creating a floor.
                try
                {
                    if (GlobalSettings.UIapplication.CanPostCommand(id))
                        GlobalSettings.UIapplication.PostCommand(id);
                }
                catch (Exception)
                {
                    // ignored
                }
                
                //Return
                PluginSettings.ExternalEventRequest = TakeoverEditModeHandler.Instance.Raise();
            } else // region provided by user
            {

                //------------------ Region provided ------------------
                var floorType = new FilteredElementCollector(GlobalSettings.Document)
                    .OfClass(typeof(FloorType))
                    .Cast<FloorType>()
                    .Where(x => !x.IsFoundationSlab).FirstOrDefault();

                //Create a temp floor
                using (var t = new Transaction(GlobalSettings.Document))
                {
                    t.Start("Create temp floor");
                    // The region loops become the floor boundary on the lowest level; the floor is
                    // then selected and SendShortCut arms the follow-up handlers.
                    TempFloor = Floor.Create(GlobalSettings.Document,
                        EditingSettings.GridSettings.Region, floorType!.Id, level.Id);
                    t.Commit();
                }

                //Get the application to set the selected object to your floor
                GlobalSettings.UIdocument.Selection.SetElementIds(new List<ElementId>
                    { TempFloor.Id });

                //Send edit sketch shortcut, then alt+F7
                SendShortCut(GlobalSettings.UIapplication);
            }
        } //end execute

        /// <summary>
        /// Sends nothing itself: it subscribes one handler for the next Idling and one for the next
        /// DocumentChanged, and each handler removes itself when it runs.
        /// </summary>
        private void SendShortCut(UIApplication uiapp)
        {
            uiapp.Idling += SetTimerForShortCut;

            //action after data is modified
            uiapp.Application.DocumentChanged += Application_DocumentChanged;
        }

        /// <summary>
        /// Unsubscribing first makes this a one-shot, so only the first document change after
        /// SendShortCut triggers SendAltF7.
        /// </summary>
        private void Application_DocumentChanged(object sender, DocumentChangedEventArgs args)
        {
            ((Autodesk.Revit.ApplicationServices.Application)sender).DocumentChanged -= Application_DocumentChanged;

            WindowTools.SendAltF7();
        }

        //Timer to send the edit sketch shortcut and return after the changes
        private void SetTimerForShortCut(object sender, IdlingEventArgs args)
        {
            ((UIApplication)sender).Idling -= SetTimerForShortCut;

            // Both timers are one-shot (AutoReset false) and start together, so the shortcut goes
            // out after 50 ms and the return event about 950 ms later; Elapsed runs on a
            // thread-pool thread, where ExternalEvent.Raise may be called.
            var t1 = new Timer();
            t1.AutoReset = false;
            t1.Interval = 50;
            t1.Elapsed += SendShortCut;

            var t2 = new Timer();
            t2.AutoReset = false;
            t2.Interval = 1000;
            t2.Elapsed += RaiseReturnEvent;

            t1.Start();
            t2.Start();
        } //end idling

        private void SendShortCut(object sender, ElapsedEventArgs args)
        {
            ShortcutOrganiser.SendEditSketchShortCut();
        } //end short cut elapsed

        private void RaiseReturnEvent(object sender, ElapsedEventArgs args)
        {
            // The raised request is stored in PluginSettings.ExternalEventRequest.
            PluginSettings.ExternalEventRequest = TakeoverEditModeHandler.Instance.Raise();
        } //end return elapsed
    }
}
