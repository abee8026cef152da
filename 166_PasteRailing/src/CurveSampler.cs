using System.Collections.Generic;
using System.Linq;
using RentaVex;
using Autodesk.Revit.DB;

internal static class CurveSampler
{
    //Ajoute + de points sur une GeoLine
    public static List<Curve> SampleCurveToLoop(Curve curve)
    {
        var ptsList = new List<XYZ>();
        // 101 samples at normalized parameters 0.00 to 1.00 in steps of 0.01, including both ends.
        for (var step = 0; step <= 100; step++)
        {
            var pas = step * 0.01;
            var pt = curve.Evaluate(pas, true);
            ptsList.Add(pt);
        }

        // The points are refitted into arcs and lines by RentaVex using these two settings.
        var curveLoop = new RentaVex.RentaVex(0.03937008, 15).ToCurveLoop(ptsList, false);
        return curveLoop.ToList();
    }
}
