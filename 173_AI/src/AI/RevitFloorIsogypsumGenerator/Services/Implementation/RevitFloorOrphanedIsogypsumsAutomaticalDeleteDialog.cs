using AI.RevitFloorIsogypsumGenerator.Properties;
using Autodesk.Revit.UI;

namespace AI.RevitFloorIsogypsumGenerator.Services.Implementation
{
    /// <summary>
    /// Asks whether the contours of deleted floors are deleted too; an answer given with "don't ask
    /// again" is kept (the container holds one dialog) and given from then on without asking.
    /// </summary>
    public class RevitFloorOrphanedIsogypsumsAutomaticalDeleteDialog : IFloorOrphanedIsogypsumsAutomaticalDeleteDialog
    {
        private bool? _rememberedAnswer;

        public bool PromptRemoveOrphanedIsogypsums()
        {
            if (_rememberedAnswer.HasValue)
                return _rememberedAnswer.Value;

            var dialog = new TaskDialog(Resources.RemoveSelectedFloorsIsogypsumsTransactionName)
            {
                MainInstruction = Resources.RemoveFloorLinkedIsogypsumsPrompt,
                VerificationText = Resources.AutomaticalIsogypsumUpdateDontAskAgainPrompt,
                CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
                DefaultButton = TaskDialogResult.Yes,
                TitleAutoPrefix = false
            };
            var answer = dialog.Show() == TaskDialogResult.Yes;
            if (dialog.WasVerificationChecked())
                _rememberedAnswer = answer;
            return answer;
        }
    }
}
