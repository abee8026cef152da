/*
 * Registers a warning failure about losing the wall connection and adjusts how Revit handles it
 * during failure processing. Initialise creates the definition and subscribes OnFailuresProcessing
 * to the application event; Unregister removes that subscription. Throw posts the warning into a
 * document. ShowDeleteMessage asks whether to delete annotations and can remember a Yes across
 * calls in the static deleteMessage field, which the handler also reads.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using System;
using System.Linq;

namespace PasteRailing.Messages
{
    public class DetachRailingMessage
    {
        public static Guid Guid => new Guid("120a8c56-a453-4610-a717-d6250f0eb65d");

        public DetachRailingMessage() { }

        public static void Initialise(UIControlledApplication uiapplication)
        {
            FailureDefinitionId failId = new FailureDefinitionId(Guid);

            _ = FailureDefinition.CreateFailureDefinition(
                    failId,
                    FailureSeverity.Warning,
                    TranslationLoader.Translate("При изменении ограждения размещенного на стене - связь со стеной будет потеряна."));

            uiapplication.ControlledApplication.FailuresProcessing += OnFailuresProcessing;
        }

        /// <summary>
        /// Returns without changing anything unless a pending message carries this definition's
        /// Guid, so other failures keep their default handling.
        /// </summary>
        private static void OnFailuresProcessing(object sender, FailuresProcessingEventArgs args)
        {
            var failuresAccessor = args.GetFailuresAccessor();
            var getfails = failuresAccessor.GetFailureMessages();

            bool containsCurFailure = getfails.Any(f => f.GetFailureDefinitionId().Guid == Guid);
            if (!containsCurFailure)
            {
                return;
            }

            var failureHandlingOptions = failuresAccessor.GetFailureHandlingOptions();
            // Forcing modal handling makes Revit show the failure dialog. Messages are cleared
            // after a rollback only while ShowDeleteMessage has not remembered an answer.
            failureHandlingOptions.SetForcedModalHandling(true);
            failureHandlingOptions.SetClearAfterRollback(deleteMessage == null);
            failuresAccessor.SetFailureHandlingOptions(failureHandlingOptions);

            // Lets the transaction continue to commit with the warning in place.
            args.SetProcessingResult(FailureProcessingResult.ProceedWithCommit);
        }

        public static void Throw(Document doc)
        {
            var failmess = new FailureMessage(new FailureDefinitionId(Guid));
            doc.PostFailure(failmess);
        }

        /// <summary>
        /// Stays null until the user answers Yes with the verification box checked. After that it
        /// remains true for as long as the class stays loaded.
        /// </summary>
        private static bool? deleteMessage = null;

        /// <summary>
        /// Returns the remembered answer without asking once one is stored. Otherwise it shows a
        /// Yes/No dialog that defaults to No. Only Yes with "Do not show again." checked is
        /// remembered, so checking that box while answering No still asks again next time.
        /// </summary>
        public static bool ShowDeleteMessage()
        {
            if (deleteMessage.HasValue)
            {
                return deleteMessage.Value;
            }

            var td = new TaskDialog(TranslationLoader.Translate("Associative annotations"))
            {
                MainContent = TranslationLoader.Translate("Attaching railing to hosting wall will lead to losing connection to hosting wall and losing annotation context. Delete annotations?"),
                MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                CommonButtons = TaskDialogCommonButtons.No | TaskDialogCommonButtons.Yes,
                DefaultButton = TaskDialogResult.No,
                AllowCancellation = false,
                //Verification
                VerificationText = TranslationLoader.Translate("Do not show again."),
                TitleAutoPrefix = false,
            };

            bool result = td.Show() == TaskDialogResult.Yes;

            bool checkVeryfied = td.WasVerificationChecked();
            if(checkVeryfied && result)
            {
                deleteMessage = true;
            }

            return result;
        }

        /// <summary>
        /// Must receive the same application that was passed to Initialise to detach the handler.
        /// </summary>
        public static void Unregister(UIControlledApplication uiapplication)
        {
            uiapplication.ControlledApplication.FailuresProcessing -= OnFailuresProcessing;
        }
    }
}
