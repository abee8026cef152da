using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// A radius dimension: from an arc's centre to a point on it. Built for a picked arc, it runs from
/// the arc's centre to the picked point.
/// </summary>
internal sealed class DimensionDrawer : CurveDimensionGraphic
{
    public DimensionDrawer(nint windowHandle)
        : base(windowHandle, InternalUnitType.Length)
    {
    }

    public DimensionDrawer(UIApplication uiApplication, XYZ point, Reference reference)
        : this(uiApplication.MainWindowHandle)
    {
        var document = uiApplication.ActiveUIDocument.Document;
        var arc = document.GetElement(reference)?.GetGeometryObjectFromReference(reference) switch
        {
            Arc a => a,
            Edge edge => edge.AsCurve() as Arc,
            _ => null,
        };
        if (arc != null) SetPoints(arc.Center, point);
    }
}
