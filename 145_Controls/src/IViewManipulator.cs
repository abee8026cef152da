using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IViewManipulator
{
    void ShowInView(UIDocument p0);
    void ShowInView(XYZ p0);
    void ResetView(XYZ p0);
    void ResetView();
    void ClearView();
    /// <summary>
    /// Only the element overload returns a bool.
    /// </summary>
    bool ShowInView(Element p0);
}
