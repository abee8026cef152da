using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IPositionSetter
{
    void SetPosition(UIApplication p0);
    void SetPosition(XYZ p0);
    /// <summary>
    /// Set and move both take a point.
    /// </summary>
    void MovePosition(XYZ p0);
}
