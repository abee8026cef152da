/*
 * Approximates an ellipse by sampling points along it at normalized parameter steps of 0.1, then
 * passing them to a RentaVex object's ToCurveLoop and returning that loop's curves as a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaVex;
using Autodesk.Revit.DB;

namespace PasteRailing.Geometry
{
    static class CurveFunctions
    {
        public static List<Curve> EllipseToArcs(Curve ellipse)
        {
            var arcs = new List<Curve>();

            var points = new List<XYZ>();
            // The loop samples points along the ellipse at normalized parameters from 0 to 1.
            for (Double d = 0; d <= 1; d += 0.1)
                points.Add(ellipse.Evaluate(d, true));

            var curveLoop = (new RentaVex.RentaVex(9, 20)).ToCurveLoop(points, false);
                // Replaces the empty starting list with the loop's curves, in the loop's own
                // order.
                arcs = curveLoop.ToList();

            return arcs;
        }
    }
}
