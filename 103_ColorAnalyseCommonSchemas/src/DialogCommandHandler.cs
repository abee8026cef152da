/*
 * Shows a modal choice dialog and returns the options picked; the window-factory interface member
 * forwards to the same method.
 */
using System.Windows;
using ColorAnalyseCommonSchemas.App.Views;

/// <summary>
/// Сервис отображения диалога выбора параметров
/// </summary>
internal sealed class DialogCommandHandler : IWindowFactory
{
    public ChosenOptions ShowDialogAndGetOptions(Autodesk.Revit.UI.UIApplication x)
    {
        var window = new ChoiceDialog();
        // ShowDialog blocks until the window closes, so GetChoice then reads the final selection.
        window.ShowDialog();
        return window.GetChoice();
    }

    ChosenOptions IWindowFactory.CreateWindow(Autodesk.Revit.UI.UIApplication x) => ShowDialogAndGetOptions(x);
}
