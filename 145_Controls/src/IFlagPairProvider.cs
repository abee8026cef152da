using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Returns two named flags together.
/// </summary>
internal interface IFlagPairProvider
{
    (bool need_display, bool need_close_doc_action) GetFlags(UIApplication p0);
}
