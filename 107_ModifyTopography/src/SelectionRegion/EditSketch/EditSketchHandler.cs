/*
 * Hands control to Revit's sketch editing so the selection region can be drawn as a floor
 * boundary. After the document and command checks, it deletes any earlier temp floor, clears
 * SketchProfile, sets a sketch plane on the lowest level and registers HookCreationFloorUpdater to
 * capture floor sketches. It then hides the main window. With no region it posts Edit Sketch.
 * Otherwise it selects TempFloor and sends shortcuts from idle and timer callbacks. Both paths
 * raise TakeoverEditModeHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ModifyTopography.Builders;
using ModifyTopography.Common.Settings;
using ModifyTopography.Extensions;
using ModifyTopography.Others;
using ModifyTopography.Storages;
using ModifyTopography.UI.Tools;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using ShortcutManager.ShortcutOrganiserNS;
using Transaction = Autodesk.Revit.DB.Transaction;

namespace ModifyTopography.SelectionRegion.EditSketch
{
    internal class EditSketchHandler : IExternalEventHandler
    {
        public static ExternalEvent Instance;
        /// <summary>
        /// HookCreationFloorUpdater writes this when a floor's geometry changes, and
        /// TakeoverEditModeHandler reads it; null means no sketch was captured.
        /// </summary>
        public static List<CurveLoop> SketchProfile;
        /// <summary>
        /// Both handlers delete this floor, each in its own transaction, whenever it is still a
        /// valid object.
        /// </summary>
        public static Autodesk.Revit.DB.Floor TempFloor;

        public string GetName()
        {
            return nameof(EditSketchHandler);
        }

        public void Execute(UIApplication uiapp)
        {
            var documentIsValid = DocumentChecker.Validator(uiapp);
            if (!documentIsValid) return;

            if (!PluginSettings.ModifyTopographyCommandIsValid) return;

            #region Delete Temp Floor

            try
            {
                if (TempFloor != null && TempFloor.IsValidObject)
                {
                    using (var trans = new Transaction(GlobalSettings.Document))
                    {
                        trans.Start("Delete temp floor");
                        GlobalSettings.Document.Delete(new List<ElementId> { TempFloor.Id });
                        trans.Commit();
                    }
                }
            }
            catch
            {
            }

            #endregion

            // Cleared before the updater is registered, so a profile left from an earlier edit is
            // not taken for the new one.
            SketchProfile = null;

            // Gives the lowest level by ProjectElevation. With no levels it is null, level.Id
            // below throws inside the try, and the handler returns.
            var level = new FilteredElementCollector(GlobalSettings.Document).OfClass(typeof(Level)).Cast<Level>()
                .OrderBy(x => x.ProjectElevation).FirstOrDefault();

            #region Set Sketch Plane

            try
            {
                using (var trans = new Transaction(GlobalSettings.Document))
                {
                    trans.Start("Set view sketch plane");

                    GlobalSettings.Document.ActiveView.SketchPlane =
                        Autodesk.Revit.DB.SketchPlane.Create(GlobalSettings.Document, level.Id);

                    trans.Commit();
                }
            }
            catch (Exception)
            {
                // Returning here skips updater registration, grid removal and hiding the window,
                // so the plugin stays as it was.
                return;
            }

            #endregion

            #region Top Updater For Floor

            try
            {
                // A new instance also overwrites the static UpdaterId. The trigger fires on
                // geometry changes to any Floor in the document.
                HookCreationFloorUpdater.Instance = new HookCreationFloorUpdater(GlobalSettings.Document);

                UpdaterRegistry.RegisterUpdater(HookCreationFloorUpdater.Instance, GlobalSettings.Document);

                UpdaterRegistry.AddTrigger(HookCreationFloorUpdater.UpdaterId, GlobalSettings.Document,
                    new ElementClassFilter(typeof(Autodesk.Revit.DB.Floor)),
                    Element.GetChangeTypeGeometry());

                UpdaterRegistry.EnableUpdater(HookCreationFloorUpdater.UpdaterId);
            }
            catch (Exception)
            {
            }

            #endregion

            // TakeoverEditModeHandler shows the window and rebuilds the grid again.
            GridBuilder.RemoveGrid();
            PluginSettings.PrimaryWindow.Hide();

            if (EditingSettings.GridSettings.Region == null)
            {
                // Edit Sketch is posted, so it runs only after this handler returns. The takeover
                // event is raised straight away, and its request is stored in
                // ExternalEventRequest.
                var postableId = RevitCommandId.LookupPostableCommandId(PostableCommand.EditSketch);

                #region Start Edit Sketch

                try
                {
                    if (GlobalSettings.UIapplication.CanPostCommand(postableId))
                        GlobalSettings.UIapplication.PostCommand(postableId);
                }
                catch (Exception)
                {
                }

                #endregion

                PluginSettings.ExternalEventRequest = TakeoverEditModeHandler.Instance.Raise();
            }
            else
            {
                #region Create Temp Floor

                var floorType = new FilteredElementCollector(GlobalSettings.Document)
                    .OfClass(typeof(FloorType)).Cast<FloorType>()
                    .Where(x => !x.IsFoundationSlab).FirstOrDefault();

                using (var transaction = new Transaction(GlobalSettings.Document))
                {
                    transaction.Start("Create temp floor");

                    transaction.Commit();
                }

                // The floor is selected before SendShortCut, so it is already selected when the
                // shortcuts arrive.
                GlobalSettings.UIdocument.Selection.SetElementIds(new List<ElementId> { TempFloor.Id });

                SendShortCut(GlobalSettings.UIapplication);

                #endregion
            }
        }

        /// <summary>
        /// Hooks two one-shot handlers: the next Idling event starts the shortcut timers, and the
        /// next DocumentChanged event sends Alt+F7.
        /// </summary>
        private void SendShortCut(UIApplication uiapp)
        {
            uiapp.Idling +=
                new EventHandler<IdlingEventArgs>(SetTimerForShortCut);

            // When document is changed, the "Edit pane" is closed. Therefore, the Alt+F7 key combination press event.

            uiapp.Application.DocumentChanged += Application_DocumentChanged;
        }

        private void Application_DocumentChanged(object sender, Autodesk.Revit.DB.Events.DocumentChangedEventArgs args)
        {
            ((Autodesk.Revit.ApplicationServices.Application)sender).DocumentChanged -= Application_DocumentChanged;
            WindowTools.SendAltF7();
        }

        /// <summary>
        /// Removing a new delegate instance works because delegates compare by target and method,
        /// so this handler runs on the first idle only.
        /// </summary>
        private void SetTimerForShortCut(object sender, IdlingEventArgs args)
        {
            ((UIApplication)sender).Idling -=
                new EventHandler<IdlingEventArgs>(SetTimerForShortCut);

            #region Short Cut

            // Both timers fire once: the edit-sketch shortcut at 50 ms, and the takeover raise at
            // 1000 ms. They fire on thread-pool threads, and ExternalEvent.Raise brings control
            // back into Revit's API context.
            var timer = new System.Timers.Timer();
            timer.AutoReset = false;
            timer.Interval = 50;
            timer.Elapsed += new System.Timers.ElapsedEventHandler(SendShortCut);

            var timer2 = new System.Timers.Timer();
            timer2.AutoReset = false;
            timer2.Interval = 1000;
            timer2.Elapsed += new System.Timers.ElapsedEventHandler(RaiseReturnEvent);
            #endregion

            timer.Start();
            timer2.Start();
        }

        private void SendShortCut(object sender, System.Timers.ElapsedEventArgs args)
        {
            ShortcutOrganiser.SendEditSketchShortCut();
        }

        private void RaiseReturnEvent(object sender, System.Timers.ElapsedEventArgs args)
        {
            PluginSettings.ExternalEventRequest = TakeoverEditModeHandler.Instance.Raise();
        }
    }
}
