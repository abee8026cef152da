/*
 * Holds translated message texts and shows a message in a Revit TaskDialog with a warning icon.
 * The editor window, when it exists, is disabled while the dialog is open and re-enabled once it
 * closes, and any error while toggling the window is ignored so the dialog is still shown.
 */
using Autodesk.Revit.UI;
using HeightWallChanger.Interface;

/// <summary>
/// Класс для вывода сообщений пользователю
/// </summary>
internal static class DialogHelper
{
    /// <summary>
    /// Сообщение пользователю
    /// </summary>
    public static string InfoMessage = TranslatorLoader.Translate(StringDecoder.aza(117544587));

    /// <summary>
    /// Сообщение пользователю
    /// </summary>
    public static string FailureMessage = TranslatorLoader.Translate(StringDecoder.aza(117544658));

    /// <summary>
    /// Сообщение пользователю
    /// </summary>
    public static string WarningMessage = TranslatorLoader.Translate(StringDecoder.aza(117544483));

    /// <summary>
    /// Сообщение пользователю
    /// </summary>
    public static string ErrorMessage = TranslatorLoader.Translate(StringDecoder.aza(117544473));

    /// <summary>
    /// Отобразить сообщение пользователю
    /// </summary>
    public static void ShowDialog(string message)
    {
        // The editor window is disabled first so it cannot be used while the dialog is open. Any
        // exception here is swallowed so it cannot stop the dialog from appearing.
        try
        {
            if (WindowHeightWallEditor.Instance != null)
            {
                WindowHeightWallEditor.Instance.IsEnabled = false;
            }
        }
        catch
        {
        }

        // The dialog title is a translated string, and the passed message becomes the main
        // content.
        var dialog = new TaskDialog(TranslatorLoader.Translate(StringDecoder.aza(117544546)))
        {
            MainContent = message,
            MainIcon = TaskDialogIcon.TaskDialogIconWarning
        };
        // Show is modal and returns only after the user closes the dialog, so the window is
        // re-enabled after dismissal.
        dialog.Show();
        try
        {
            if (WindowHeightWallEditor.Instance != null)
            {
                WindowHeightWallEditor.Instance.IsEnabled = true;
            }
        }
        catch
        {
        }
    }
}
