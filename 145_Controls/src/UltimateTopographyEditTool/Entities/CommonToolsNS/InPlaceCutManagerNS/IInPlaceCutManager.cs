using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InPlaceCutManagerNS;
/// <summary>
/// Description for IInPlaceCutManager.
/// </summary>
public interface IInPlaceCutManager
{
    /// <summary>
    /// Defines if the current element can be edited.
    /// Before checking if the element is eligible for edot using this method,
    /// it will erase an old messages from the list.
    /// </summary>
    /// <param name="elem">Editing element.</param>
    /// <returns>True if the element is eligible for editing; otherwise false.</returns>
    bool IsEditSketchPossibleToLaunch(Element elem);

    /// <summary>
    /// Registers the message.
    /// </summary>
    void RegisterMessage();
}
