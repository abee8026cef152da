/*
 * Starts an interactive alignment-editing session in a Revit project document. The command returns
 * Cancelled with no dialog when there is no valid active document or the document is a family. It
 * also returns Cancelled, after a warning dialog, when AlignmentFactory.Init reports false.
 * Otherwise it hands on at most one preselected alignment shape, initializes AlignmentSetup and
 * passes it the request returned by UIControlHandler's Raise, then returns Succeeded straight
 * away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AlignmentCreator.Extensions;
using AlignmentCreator.Common.AlignmentCreation;
using Autodesk.Revit.UI.Selection;
using AlignmentCreator.Common.UIController;

namespace AlignmentCreator.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class AlignmentCreationCommand : IExternalCommand
    {
        public AlignmentCreationCommand() { }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var c = new CheckMulti.clCheck(commandData.Application, System.Reflection.Assembly.GetExecutingAssembly().Location);
            UIApplication uiapp = commandData.Application;
            UIDocument uidoc = uiapp.ActiveUIDocument;
            // A missing or stale UIDocument ends the command before any state is touched.
            if (null == uidoc || false == uidoc.IsValidObject) return Result.Cancelled;
            Document document = uidoc.Document;
            if (document.IsFamilyDocument) return Result.Cancelled;

            LocalizationHelper.Translate();
            // Init has to succeed before any session state is set; on false, PreselectedShape and
            // AlignmentSetup are left as they were.
            var init = AlignmentFactory.Init(document);
            if (!init)
            {
                TaskDialog td = new TaskDialog(LocalizationHelper.Translate("AlgCore_Activation_Title")) { TitleAutoPrefix = false, MainIcon = TaskDialogIcon.TaskDialogIconWarning, MainContent = "AlgCore_Activation_MainContent", CommonButtons = TaskDialogCommonButtons.Cancel };
                td.Show();
                return Result.Cancelled;
            }

            var selectedAlignments = new List<DirectShape>();
            try
            {
                // If reading the selection throws, the list stays empty and the command goes on
                // with no preselection.
                selectedAlignments = uidoc.Selection.GetElementIds()
                  .Select(x => document.GetElement(x)).OfType<DirectShape>()
                  .Where(x => AlignmentCreator.Extensions.AlignmentExtensions.IsAlignment(x)).ToList();
            }
            catch (Exception e) { }
            // This is always assigned, so a value from an earlier run is cleared. For example, two
            // selected alignments give Count 2 and null, the same as none selected.
            LineCreationMode.PreselectedShape = selectedAlignments.Count.Equals(1) ? selectedAlignments.FirstOrDefault() : null;

            // The session's setup (styles, states, and the external events of the editor, its finish and rollback) comes
            // first: the editor raised below is one of them.
            AlignmentSetup.Initialize(document);
            AlignmentSetup.SetExternalEventRequest(UIControlHandler.Instance.Raise());

            return Result.Succeeded;
        }
    }
}
