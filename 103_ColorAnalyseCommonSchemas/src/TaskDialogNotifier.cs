/*
 * Whenever a name is set, shows a Russian-language Revit warning dialog saying that the named
 * element is not treated as a valid Revit element.
 */
using Autodesk.Revit.UI;

internal sealed class TaskDialogNotifier : ISettingsNameSetter
{
    public void SetName(string elementName) => ShowMessage(elementName);

    private void ShowMessage(string elementName)
    {
        var text = "Ошибка! Элемент '" + elementName + "' не трактуется как корректный Autodesk Revit Element";
        const string caption = "Предупреждение";
        TaskDialog.Show(caption, text);
    }
}
