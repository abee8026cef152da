/*
 * Closes gaps in a curve loop. Each curve whose end misses the next curve's start by 1e-5 or more
 * is rebuilt to end exactly there, with the last curve wrapping to the first. Curves that already
 * meet are kept. A rebuilt curve comes from tessellating the old one and swapping its last point
 * for the target. It is then fitted as a line for two points or as a non-periodic Hermite spline
 * for more.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CurveLoopGapFiller : ICurveSimplifier
{
    public IList<Curve> detectContour(IList<Curve> contour)
    {
        // Zero or one curve has no neighbour to meet, so the same list instance comes back
        // unchanged.
        if (contour.Count < 2)
        {
            return contour;
        }

        int i;
        Curve[] newCurveContour = new Curve[contour.Count];

        for (i = 0; i < contour.Count; i++)
        {
            int nextCurveIndex = i == contour.Count - 1 ? 0 : i + 1;

            Curve currCurve = contour[i];
            Curve nextCurve = contour[nextCurveIndex];

            Autodesk.Revit.DB.XYZ currCurveEndPoint = currCurve.GetEndPoint(1);
            Autodesk.Revit.DB.XYZ nextCurveEndPoint = nextCurve.GetEndPoint(0);

            // The gap is measured against the next curve's start as it was in the input list.
            if (currCurveEndPoint.DistanceTo(nextCurveEndPoint) < 1e-5)
            {
                newCurveContour[i] = currCurve;
            }
            else
            {
                Curve extendedCurve = createNurbSpline(currCurve, nextCurveEndPoint);
                newCurveContour[i] = extendedCurve;
            }
        }

        return newCurveContour.ToList();
    }

    private Curve createNurbSpline(Curve currCurve, Autodesk.Revit.DB.XYZ nextCurveEndPoint)
    {
        // Example: a straight line tessellates to its two endpoints, so the new points are its
        // start and the target, which gives a line; an arc yields many points and therefore a
        // spline.
        var curvePoints = currCurve.Tessellate();
        var listNewPoints = new List<Autodesk.Revit.DB.XYZ>(curvePoints);
        listNewPoints.RemoveAt(curvePoints.Count - 1);
        listNewPoints.Add(nextCurveEndPoint);

        Curve extendedCurve = CreateNewCurve(listNewPoints);
        return extendedCurve;
    }

    private Curve CreateNewCurve(List<Autodesk.Revit.DB.XYZ> xYZs)
    {

        if (xYZs.Count == 2)
        {
            return createLine(xYZs);
        }
        else
        {
            return createHermite(xYZs);
        }
    }

    private Curve createHermite(List<Autodesk.Revit.DB.XYZ> xYZs)
    {
        return HermiteSpline.Create(xYZs, false);
    }

    private Curve createLine(List<Autodesk.Revit.DB.XYZ> xYZs)
    {
        return Autodesk.Revit.DB.Line.CreateBound(xYZs[0], xYZs[1]);
    }


}
