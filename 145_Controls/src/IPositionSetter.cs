using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal interface IPositionSetter
{
    void SetPosition(UIApplication p0);
    void SetPosition(XYZ p0);
    /// <summary>
    /// Set and move both take a point.
    /// </summary>
    void MovePosition(XYZ p0);
}
