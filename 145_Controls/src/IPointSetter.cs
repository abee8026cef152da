using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IPointSetter
{
    /// <summary>
    /// One overload needs the application, the other only a point.
    /// </summary>
    void SetPoint(UIApplication p0, XYZ p1);
    void SetPoint(XYZ p0);
}
