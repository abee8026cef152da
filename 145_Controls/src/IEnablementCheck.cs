using Autodesk.Revit.UI;

internal interface IEnablementCheck
{
    /// <summary>
    /// Takes no arguments.
    /// </summary>
    bool IsEnabled();
}
