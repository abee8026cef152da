using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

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
