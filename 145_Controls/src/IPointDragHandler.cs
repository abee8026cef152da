using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// BeginDrag has to come before UpdateDrag, which gets only the from and to points and no document.
/// </summary>
internal interface IPointDragHandler
{
    void BeginDrag(UIDocument uidoc);

    void UpdateDrag(XYZ from, XYZ to);
}
