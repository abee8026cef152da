using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Оповещения
/// </summary>
internal sealed partial class TaskDialogNotifier : IHandler
{
    /// <summary>
    /// Оповестить пользователя
    /// </summary>
    /// <param name="message">Сообщение</param>
    public void Handle(SettingsPayload message)
    {
        // The message text comes from iys and is shown as the main instruction.
        string descroption = iys(message);
        new TaskDialog("Wrong")
        {
            // The dialog id is fixed, so every message from this notifier shares one dialog
            // identity.
            MainInstruction = descroption,
            Id = "11111"
        }
        .Show();
    }
}
