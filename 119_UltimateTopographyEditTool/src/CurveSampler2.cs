/*
 * Builds a PlaneTransformer from three samples taken from the given curve elements. Each curve is
 * sampled at ten evenly spaced parameters, and the first sample overall becomes the anchor. The
 * neighbour is the first sample at a different point, and the third sample is the nearest one that
 * does not lie on their line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CurveSampler2 : IToposolidFactory
{
    public CurveSampler2()
    {
    }

    /// <summary>
    /// An empty list gives null; the document comes from the first curve element.
    /// </summary>
    public PlaneTransformer CreateToposolid( IList<CurveElement> curveElements, double tolerance )
    {
        if (!curveElements.Any())
        {
            return null;
        }

        Document document = curveElements.First().Document;
        IList<CurvePointSample> samples = SampleCurves( curveElements, tolerance );
        CurvePointSample first = samples.FirstOrDefault();
        // The first sample is at its own point, so this search skips it.
        CurvePointSample second = FindNeighbour( first, samples );
        CurvePointSample third = FindThirdSample( first, second, samples.Except( new List<CurvePointSample>()
        {
            first,
            second
        }).ToList());
        return new PlaneTransformer( document, first, second, third );
    }

    private CurvePointSample FindThirdSample( CurvePointSample first, CurvePointSample second, IList<CurvePointSample> rest )
    {
        // A sample that is parallel to first-to-second, or that coincides with first and so gives
        // a zero vector, has a zero cross product and is skipped. The rest are ranked by their
        // summed distance to first and second, and the result is null if every sample is
        // collinear.
        XYZ direction = (second.GetElevatedPoint() - first.GetElevatedPoint()).Normalize();
        return rest
            .Where( s => !(s.GetElevatedPoint() - first.GetElevatedPoint()).Normalize().CrossProduct( direction ).IsZeroLength() )
            .OrderBy( s => s.GetElevatedPoint().DistanceTo( first.GetElevatedPoint() ) + s.GetElevatedPoint().DistanceTo( second.GetElevatedPoint() ) )
            .FirstOrDefault();
    }

    private CurvePointSample FindNeighbour( CurvePointSample anchor, IList<CurvePointSample> samples )
    {
        return samples.FirstOrDefault( s => !s.GetElevatedPoint().IsAlmostEqualTo( anchor.GetElevatedPoint() ) );
    }

    private IList<CurvePointSample> SampleCurves( IList<CurveElement> curveElements, double tolerance )
    {
        return curveElements.SelectMany( c => this.SampleCurve( c, tolerance ) ).ToList();
    }

    private IEnumerable<CurvePointSample> SampleCurve( CurveElement curveElement, double tolerance )
    {
        // Works on a clone, so bounding an unbound cyclic curve over 0 to 2π leaves the element's
        // geometry untouched.
        Curve curve = curveElement.GeometryCurve.Clone();
        if (!curve.IsBound && curve.IsCyclic)
        {
            curve.MakeBound( 0d, 2 * Math.PI );
        }

        double start = curve.GetEndParameter( 0 );
        double end = curve.GetEndParameter( 1 );
        int count = 10;
        double step = (end - start) / count;
        var samples = new List<CurvePointSample>();
        // The end parameter is never sampled: a curve from 0 to 1 gives 0, 0.1, … 0.9.
        for (int index = 0; index < count; index++)
        {
            double parameter = start + index * step;
            samples.Add( new CurvePointSample( curveElement, parameter, tolerance ) );
        }

        return samples;
    }
}
