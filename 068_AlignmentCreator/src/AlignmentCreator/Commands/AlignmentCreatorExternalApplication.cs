/*
 * Registers two warning failure definitions at startup and records the names of families loaded
 * into documents. OnStartup builds each FailureDefinitionId from a GUID held in FailureDefinitions
 * and stores it back there. It then creates each definition with translated text and subscribes to
 * FamilyLoadedIntoDocument. The handler adds each new family name to ProfileLookup.LoadedNames,
 * whichever document it was loaded into.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

namespace AlignmentCreator.Commands
{
    public class AlignmentCreatorExternalApplication : IExternalApplication
    {
        public AlignmentCreatorExternalApplication() { }
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
        public Result OnStartup(UIControlledApplication application)
        {
            LocalizationHelper.Translate();
            try
            {
                // Revit accepts new failure definitions only while the application starts up, so
                // they are registered here rather than when they are posted.
                FailureDefinitions.FirstWarningId = new FailureDefinitionId(FailureDefinitions.FirstWarningGuid);
                FailureDefinition.CreateFailureDefinition(FailureDefinitions.FirstWarningId, FailureSeverity.Warning,
                LocalizationHelper.Translate("AlgReg_Failure_Text1"));
                FailureDefinitions.SecondWarningId = new FailureDefinitionId(FailureDefinitions.SecondWarningGuid);
                FailureDefinition.CreateFailureDefinition(FailureDefinitions.SecondWarningId, FailureSeverity.Warning,
                LocalizationHelper.Translate("AlgReg_Failure_Text2"));
            }
            catch { }
            // The subscription is never removed in OnShutdown, so it lasts for the whole session.
            application.ControlledApplication.FamilyLoadedIntoDocument += new EventHandler<FamilyLoadedIntoDocumentEventArgs>(ControlledApplication_FamilyLoadedIntoDocument);
            return Result.Succeeded;
        }
        private void ControlledApplication_FamilyLoadedIntoDocument(object sender, Autodesk.Revit.DB.Events.FamilyLoadedIntoDocumentEventArgs e)
        {
            try
            {
                // Events for an invalid document or a load that did not succeed are ignored.
                if (true != e.Document?.IsValidObject || false == e.Status.Equals(RevitAPIEventStatus.Succeeded)) return;
                // Blank names are skipped, and the Contains check keeps each name once, so
                // reloading a family adds no duplicate.
                if (false == string.IsNullOrWhiteSpace(e.FamilyName) && false == ProfileLookup.LoadedNames.Contains(e.FamilyName))
                {
                    ProfileLookup.LoadedNames.Add(e.FamilyName);
                }
            }
            catch { }
        }
    }
}
