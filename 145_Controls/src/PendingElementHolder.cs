using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Common.StringNameConstants;
using Microsoft.Win32;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class PendingElementHolder
{
    private ElementId solidsOriginalStyle;
    /// <summary>
    /// The style is read once when the holder is built, so it can be restored later.
    /// </summary>
    public PendingElementHolder(ElementId ElementId)
    {
        SetSolidsOriginalStyle(ElementId);
    }
}
