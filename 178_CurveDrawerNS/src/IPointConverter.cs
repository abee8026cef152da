using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Converts points between screen pixels and model coordinates.
/// </summary>
internal interface IPointConverter
{
    void ConvertPoint(UIDocument uiDocument);
    XYZ ConvertPoint(System.Drawing.Point point);
    /// <summary>
    /// The overload taking a UIView converts relative to that view instead of the default one.
    /// </summary>
    XYZ ConvertPoint(System.Drawing.Point point, UIView uiView);
    /// <summary>
    /// The result is nullable because a model point may have no screen position.
    /// </summary>
    System.Drawing.Point? ConvertPoint(XYZ point);
}
