/*
 * Splits a Revit curve into points about segmentLength apart by stepping evenly through its
 * parameter range; a curve no longer than segmentLength yields only its two end points.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal sealed class CurveSampling
{
    public static IEnumerable<XYZ> Divide(Curve curve, int segmentLength)
    {
        if (curve.Length > segmentLength)
        {
            double startParameter = curve.GetEndParameter(0);
            double endParameter = curve.GetEndParameter(1);
            // The step is the parameter range divided by the segment count: length 10,
            // segmentLength 3 and range 0 to 1 give step 0.3, samples at 0, 0.3, 0.6 and 0.9, then
            // the end point.
            double step = (endParameter - startParameter) / (curve.Length / segmentLength);
            double parameter = startParameter;
            do
            {
                yield return curve.Evaluate(parameter, false);
                parameter += step;
            }
            while (parameter < endParameter);

            // Adds the end point unless the last returned point lies within 0.001 of the end parameter.
            if (Math.Abs(parameter - step - endParameter) > 0.001)
            {
                yield return curve.GetEndPoint(1);
            }
        }
        else
        {
            yield return curve.GetEndPoint(0);
            yield return curve.GetEndPoint(1);
        }
    }
}
