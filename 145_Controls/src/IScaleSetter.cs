using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IScaleSetter
{
    void SetScale(Autodesk.Revit.UI.UIApplication p0);
    void SetScale(double p0);
    void SetScale();
    void RefreshScale(Autodesk.Revit.UI.UIApplication p0);
    void ResetScale(Autodesk.Revit.UI.UIApplication p0);
    /// <summary>
    /// Takes two points and returns a point, unlike the other void overloads.
    /// </summary>
    XYZ SetScale(XYZ p0, XYZ p1);
}
