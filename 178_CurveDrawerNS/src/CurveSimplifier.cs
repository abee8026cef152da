using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Simplifies the curves of a sketch: curves shorter than the document's short-curve tolerance are
/// dropped, and consecutive lines that continue one another in one direction become one line.
/// </summary>
internal sealed class CurveSimplifier : ICurveTransformer
{
    public IList<Curve> Transform(Document document, IList<Curve> curves)
    {
        double tolerance = document.Application.ShortCurveTolerance;
        var result = new List<Curve>();
        foreach (var curve in curves.Where(x => x != null && x.Length >= tolerance))
        {
            if (result.LastOrDefault() is Line previous && curve is Line line
                && previous.GetEndPoint(1).IsAlmostEqualTo(line.GetEndPoint(0))
                && previous.Direction.IsAlmostEqualTo(line.Direction))
            {
                result[result.Count - 1] = Line.CreateBound(previous.GetEndPoint(0), line.GetEndPoint(1));
                continue;
            }
            result.Add(curve);
        }
        return result;
    }
}
