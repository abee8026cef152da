using AI.RevitFloorIsogypsumGenerator.Properties;
using Autodesk.Revit.UI;

namespace AI.RevitFloorIsogypsumGenerator.Services.Implementation
{
    /// <summary>
    /// Asks whether the contours of a changed floor are made again; an answer given with "don't ask
    /// again" is kept (the container holds one dialog) and given from then on without asking.
    /// </summary>
    public class RevitFloorIsogypsumsAutomaticalUpdateDialog : IFloorIsogypsumsAutomaticalUpdateDialog
    {
        private bool? _rememberedAnswer;

        public bool PromptIsogypsumsUpdate()
        {
            if (_rememberedAnswer.HasValue)
                return _rememberedAnswer.Value;

            var dialog = new TaskDialog(Resources.AutomaticalIsogypsumUpdateDialogTitle)
            {
                MainInstruction = Resources.AutomaticalIsogypsumUpdateDialogPrompt,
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
