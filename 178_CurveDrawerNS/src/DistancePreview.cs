using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The preview of an offset: the offset curves, and a length dimension across the offset, from the
/// first curve's start to its start moved by the offset, whose typed value gives the distance.
/// </summary>
internal sealed class DistancePreview : CurveShape
{
    private readonly CurveDimensionGraphic _distance;

    public DistancePreview(UIApplication uiApplication)
        : base(uiApplication)
    {
        _distance = Options.Create(CurveKind.Linear, uiApplication.MainWindowHandle);
        Controller.SetDefaultCamera(_distance);
    }

    public override void Regenerate(IList<Curve> curves, double? offset)
    {
        base.Regenerate(curves, offset);
        var first = curves?.FirstOrDefault(x => x != null && x.IsBound);
        if (first is null || offset is null) return;
        var start = first.GetEndPoint(0);
        var normal = first.ComputeDerivatives(0, true).BasisX.CrossProduct(XYZ.BasisZ);
        if (normal.IsZeroLength()) return;
        _distance.SetPoints(start, start + normal.Normalize() * offset.Value);
    }
}
