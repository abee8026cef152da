/*
 * Wires the add-in into the host: MLEvents is the IExternalApplication entry point and forwards
 * startup and shutdown to MLAppFunc. Startup sets the application settings, starts the facade
 * taken from the IoC container, hooks UnColor to both save events, creates an external event for
 * text-note changes and subscribes the selection tab. Shutdown unhooks the same save handlers and
 * unsubscribes the tab. ChangeLog is shared static state: each entry records a view, an element id
 * and the hash of its document, and UnColor consumes the entries for a document each time that
 * document is saved.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using ML.NewPickObjectAndOptionsBar.ExternalEvents;
using ML.NewPickObjectAndOptionsBar.Handlers;
using ML.NewPickObjectAndOptionsBar.View.ViewEvents;
using ML.IoC;

namespace ML
{
    public class MLAppFunc
    {
        public static RibbonItem ComboBoxFromLevel;
        public static RibbonItem txtLiftTo;
        public static RibbonItem txtGap;

        public static List<_ChangeLog> ChangeLog = new List<_ChangeLog>();

        /// <summary>
        /// Runs before every save. Lets the user keep or clear the graphic overrides logged for
        /// this document, then drops all of its log entries.
        /// </summary>
        public static void UnColor(object sender, RevitAPIPreDocEventArgs args)
        {
            // Entries are matched by the document hash they were logged with.
            var setalist = ChangeLog.Where(s => s.docHash == args.Document.GetHashCode());
            var checkslist = setalist.Where(x => x.el.Name.Contains(LC.GetUI(1034)));
            // When every entry for this document has an element whose name contains the checked
            // string, no dialog is shown and the log is left untouched. Example: 3 entries, all
            // matching, gives 3 - 3 = 0, so the method returns.
            if (setalist.Count() - checkslist.Count() == 0)
            {
                return;
            }
            var td = new TaskDialog(LC.GetUI(1033));
            td.MainInstruction = args.Document.Title.ToString() + LC.GetUI(1035);
            td.MainContent = LC.GetUI(1036);
            td.AllowCancellation = true;
            td.CommonButtons = TaskDialogCommonButtons.No | TaskDialogCommonButtons.Yes;
            var result = td.Show();
            // A default OverrideGraphicSettings carries no overrides, so applying it resets the
            // element to the view's normal graphics.
            var overrideClear = new OverrideGraphicSettings();
            var ts = new Transaction(args.Document, LC.GetUI(1038));
            ts.Start();
            if (result == TaskDialogResult.No)
            {
                // setalist is a deferred query over ChangeLog, so it must be enumerated here,
                // before RemoveAll empties the entries it reads.
                foreach (var changeLog in setalist)
                {
                    changeLog.view.SetElementOverrides(changeLog.id, overrideClear);
                }
            }
            // Entries are removed for any answer, including Yes and cancel, so each save asks
            // about the changes logged since the previous save only once.
            ChangeLog.RemoveAll(x => x.docHash == args.Document.GetHashCode());
            ts.Commit();
        }
        public static void MLStartup(UIControlledApplication a)
        {
            ApplicationSettings.SetRevitVersion(a);
            ApplicationSettings.InitializeMultilangFilePath();
            IoCContainer.ApplicationFacade.Start(a);

            // Both Save and Save As are hooked so overrides are handled whichever way the document
            // is written.
            a.ControlledApplication.DocumentSaving += UnColor;
            a.ControlledApplication.DocumentSavingAs += UnColor;

            ModifyTextNoteExternalEvent handler = new ModifyTextNoteExternalEvent();
            // The event is created during startup and kept in ApplicationSettings so it can be
            // raised later from outside an API context.
            ExternalEvent exEvent = ExternalEvent.Create(handler);
            ApplicationSettings.ExternalEvent = exEvent;

            SelectionModifyTab.Subscribe();
        }
        public static void MLShutdown(UIControlledApplication a)
        {
            a.ControlledApplication.DocumentSaving -= UnColor;
            a.ControlledApplication.DocumentSavingAs -= UnColor;

            SelectionModifyTab.Unsubscribe();

        }

        /// <summary>
        /// First throws when no panel has the name, and the catch turns that, or any other failure,
        /// into null.
        /// </summary>
        private static RibbonPanel GetRoofPanel(UIControlledApplication a)
        {
            try
            {
                return (from r in a.GetRibbonPanels(Tab.Modify)
                        where r.Name == LC.GetUI(1054)
                        select r).First();
                
            }
            catch
            {
                return null;
            }
        }
    }
    /// <summary>
    /// Host entry point; both hooks always report Succeeded.
    /// </summary>
    public class MLEvents
         : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication a)
        {
            MLAppFunc.MLStartup(a);
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication a)
        {
            MLAppFunc.MLShutdown(a);
            return Result.Succeeded;
        }




    }

}
