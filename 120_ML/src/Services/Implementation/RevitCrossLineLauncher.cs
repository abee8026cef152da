/*
 * Lets the user draw a reference plane with Revit's own tool and catches it through a short-lived
 * dynamic updater. Launch registers this updater on the active document with a trigger for added
 * reference planes, subscribes to Idling and DocumentChanged, and posts the ReferencePlane
 * command. When a plane is added, Execute passes it to the subclass, deletes it, sends Escape, and
 * posts the subclass's command again. The Idling handler removes the registration on the second
 * idle event, so each launch catches planes only within that window.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using static System.UIntPtr;

namespace ML.Services.Implementation
{
    /// <inheritdoc />
    public abstract class RevitCrossLineLauncher : IUpdater
    {
        /// <summary>
        /// State shared by Launch, Execute and the event handlers. Every Launch resets it, so only
        /// the most recent launch is tracked.
        /// </summary>
        private UIApplication _uiapp;
        private UpdaterId _updaterId;
        private int idlingCount;
        public abstract string GetUpdaterName();
        public abstract string GetAdditionalInformation();
        protected abstract Guid GetUpdaterGuid();
        protected abstract string GetCommandId();
        protected abstract void ProcessCrossLine(ReferencePlane crossLine);

        public void Launch(UIApplication uiapp)
        {
            idlingCount = 0;
            _uiapp = uiapp;
            _updaterId = new UpdaterId(_uiapp.ActiveAddInId, GetUpdaterGuid());
            // Clears the handlers and the registration left from a previous launch before new ones
            // are added. This keeps the handlers from being subscribed twice.
            StopUpdates();

            // The third argument marks the updater as optional, so Revit does not warn when the
            // document is later opened without it.
            UpdaterRegistry.RegisterUpdater(this, _uiapp.ActiveUIDocument.Document, true);
            
            // Fires only for elements added in the reference plane category, which are the planes
            // drawn by the posted command.
            UpdaterRegistry.AddTrigger(_updaterId, new ElementCategoryFilter(BuiltInCategory.OST_CLines), 
                Element.GetChangeTypeElementAddition());
            
            _uiapp.Idling += StopUpdates;
            _uiapp.Application.DocumentChanged += StopUpdates;
            
            RevitCommandId command = RevitCommandId.LookupPostableCommandId(PostableCommand.ReferencePlane);
            _uiapp.PostCommand(command);
        }

        /// <summary>
        /// Uses the Win32 keybd_event function from user32 to simulate a key press and end the
        /// active Revit tool.
        /// </summary>
        private static class NativeKeyPressSend
        {
            [DllImport("user32.dll", SetLastError = true)]
            public static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);
        }

        /// <inheritdoc />
        public void Execute(UpdaterData data)
        {
            var doc = data.GetDocument();
            // Takes the first reference plane among the added elements. Every other added element
            // is ignored.
            var referencePlane = data.GetAddedElementIds()
                .Select(doc.GetElement)
                .OfType<ReferencePlane>()
                .First();
            ProcessCrossLine(referencePlane);
            // The plane is only temporary input. It is deleted inside the updater's own change
            // once the subclass has processed it.
            doc.Delete(referencePlane.Id);
            
            NativeKeyPressSend.keybd_event((byte)Keys.Escape, 0, 0, Zero);
            
            // Looks up the subclass's command by id and posts it only if the lookup finds it,
            // which restarts the tool for the next plane.
            RevitCommandId selectionCommand = RevitCommandId.LookupCommandId(GetCommandId());
            if (selectionCommand != null) 
                _uiapp.PostCommand(selectionCommand);
        }

        /// <inheritdoc />
        public UpdaterId GetUpdaterId() => _updaterId;

        /// <summary>
        /// This priority matches the category of the trigger.
        /// </summary>
        public ChangePriority GetChangePriority() => ChangePriority.GridsLevelsReferencePlanes;

        /// <summary>
        /// The first document change after a launch unsubscribes this handler and sends Escape. The
        /// Idling handler and the registration are left in place.
        /// </summary>
        private void StopUpdates(object sender, DocumentChangedEventArgs e)
        {
            _uiapp.Application.DocumentChanged -= StopUpdates;
            NativeKeyPressSend.keybd_event((byte)Keys.Escape, 0, 0, Zero);
        }
        
        /// <summary>
        /// The first idle event is ignored. On the second one the updater is torn down.
        /// </summary>
        private void StopUpdates(object sender, IdlingEventArgs e)
        {
            idlingCount++;
            if (idlingCount < 2) return;
            StopUpdates();
        }

        /// <summary>
        /// Unsubscribes both handlers first, and removes the triggers and registration only while
        /// the updater is still registered. Repeated calls therefore only repeat the unsubscribes.
        /// </summary>
        private void StopUpdates()
        {
            _uiapp.Idling -= StopUpdates;
            _uiapp.Application.DocumentChanged -= StopUpdates;
            var doc = _uiapp.ActiveUIDocument.Document;
            if (!UpdaterRegistry.IsUpdaterRegistered(_updaterId, doc)) return;
            UpdaterRegistry.RemoveAllTriggers(_updaterId);
            UpdaterRegistry.UnregisterUpdater(_updaterId, doc);
        }
    }
    
}
