/*
 * Sets up the add-in when Revit starts: it loads the translator, then registers two warning
 * failure definitions from stored GUIDs with localized messages, then subscribes to the
 * family-loaded event. After that, each successful family load into a valid document records the
 * family name once in CrossProfileFactory.PendingFamilyNames. Exceptions during failure
 * registration and inside the handler are swallowed, so neither stops startup or the load.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

namespace AlignmentCreator.Commands
{
    public class AlignmentCreatorExternalApplication : IExternalApplication
    {
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        public Result OnStartup(UIControlledApplication application)
        {
            Localizer.LoadTranslator();
            try
            {
                // The id is built from the stored GUID and kept in the shared static field before
                // its definition is registered with the localized warning text.
                FailureDefinitions.FirstFailureId = new FailureDefinitionId(FailureDefinitions.FirstFailureGuid);
                FailureDefinition.CreateFailureDefinition(FailureDefinitions.FirstFailureId, FailureSeverity.Warning, Localizer.GetLocalizedText(ResourceStrings.Get(102794361)));
                FailureDefinitions.SecondFailureId = new FailureDefinitionId(FailureDefinitions.SecondFailureGuid);
                FailureDefinition.CreateFailureDefinition(FailureDefinitions.SecondFailureId, FailureSeverity.Warning, Localizer.GetLocalizedText(ResourceStrings.Get(102794325)));
            }
            catch
            {
            }
            application.ControlledApplication.FamilyLoadedIntoDocument += OnFamilyLoadedIntoDocument;
            return Result.Succeeded;
        }

        private void OnFamilyLoadedIntoDocument(object sender, FamilyLoadedIntoDocumentEventArgs args)
        {
            try
            {
                // A null document, an invalidated document and any status other than Succeeded all
                // return here; comparing to true makes a null from ?. count as invalid.
                if (args.Document?.IsValidObject != true || args.Status != RevitAPIEventStatus.Succeeded)
                {
                    return;
                }

                // Null or whitespace names are never recorded, and the Contains check keeps a name
                // from being added twice.
                if (!string.IsNullOrWhiteSpace(args.FamilyName) && !CrossProfileFactory.PendingFamilyNames.Contains(args.FamilyName))
                {
                    CrossProfileFactory.PendingFamilyNames.Add(args.FamilyName);
                }
            }
            catch
            {
            }
        }
    }
}
