/*
 * Wraps a Revit curve, reading its two end points and two end parameters once in the constructor.
 * ComputeExtendedParameter adds the curve's approximate length to a start value and stores that
 * pair, sorted ascending, in OrderedLengths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;

internal sealed class CurveSampler
{

    public Curve BaseCurve;

    public IList<XYZ> EndPoints = new List<XYZ>();

    public IList<double> Parameters = new List<double>();

    public IList<double> OrderedLengths = new List<double>();

    public CurveSampler(Curve curve)
    {

        Curve curveRef = curve;
        BaseCurve = curve;
        // Indices 0 and 1 select the curve's start and end, so after construction both lists hold
        // exactly two entries.
        EndPoints = Enumerable.Range(0, 2).Select(index => curveRef.GetEndPoint(index)).ToList();
        Parameters = Enumerable.Range(0, 2).Select(index => curveRef.GetEndParameter(index)).ToList();

    }

    public double ComputeExtendedParameter(double start)
    {
        double end = start + BaseCurve.ApproximateLength;
        // For example, start 2 with approximate length 10 returns 12 and sets OrderedLengths to
        // [2, 12].
        OrderedLengths = (from length in new List<double>() { start, end } orderby length select length).ToList();
        return end;
    }

}
