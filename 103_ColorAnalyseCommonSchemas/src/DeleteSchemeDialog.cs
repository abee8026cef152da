/*
 * Asks the user to confirm deleting a scheme in a localized OK/Cancel Revit task dialog and
 * reports the answer as a flag.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;

internal sealed class DeleteSchemeDialog : IFlagProvider
{
    private readonly IMultilangProvider _multilangManager;

    public DeleteSchemeDialog(IMultilangProvider multilangManager)
    {
        _multilangManager = multilangManager;
    }

    public bool CheckDeletionWarning()
    {
        var title = _multilangManager.GetText(MultiLangKey.WarningTitle);
        var text = _multilangManager.GetText(MultiLangKey.DeleteSchemeWarningMessageText);

        var dialog = new TaskDialog(title)
        {
            MainInstruction = text,
            CommonButtons = TaskDialogCommonButtons.Ok | TaskDialogCommonButtons.Cancel
        };

        // Only the OK button gives true; any other result gives false.
        return dialog.Show().Equals(TaskDialogResult.Ok);
    }

    /// <summary>
    /// Explicit interface member, so the flag is read through the interface.
    /// </summary>
    bool IFlagProvider.GetFlag() => CheckDeletionWarning();
}
