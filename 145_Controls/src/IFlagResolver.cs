using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Returns two named flags together from one call.
/// </summary>
internal interface IFlagResolver
{
    (bool need_to_restore_at_the_end, bool intercept_shortcut_keys) ResolveFlags(UIApplication p0);
}
