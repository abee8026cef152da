/*
 * Builds a chain of thin cylinders along a curve. The curve is tessellated and near-duplicate
 * points are reduced using the application's short-curve tolerance. Each consecutive point pair
 * yields one cylinder, so n points give n − 1 solids, and fewer than two points give an empty
 * list.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.Common.XYZComparerNS;
using System;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class RingSolidBuilder : ISolidGenerator
{
    public RingSolidBuilder()
    {
    }

    public IList<Autodesk.Revit.DB.Solid> GenerateSolids(UIApplication uiApplication, Autodesk.Revit.DB.Curve curve, double radius)
    {
        var tessellated = curve.Tessellate();
        var points = new RTreeXYZComparer().InitialiseAndDistinct(tessellated, uiApplication.Application.ShortCurveTolerance, false);
        var solids = new List<Autodesk.Revit.DB.Solid>();
        // The radius is raised to this floor so the circle is never smaller.
        var ringRadius = Math.Max(radius, 0.0010443237735688672);
        for (var index = 0; index < points.Count - 1; index++)
        {
            var start = points[index];
            var end = points[index + 1];
            var segment = end - start;
            // The circle's plane sits at the segment start, with the segment direction as its
            // normal.
            var plane = Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(segment.Normalize(), start);
            // Two half arcs together form the closed circular loop that is extruded along the
            // segment for its full length.
            var firstHalf = Arc.Create(plane, ringRadius, 0, Math.PI);
            var secondHalf = Arc.Create(plane, ringRadius, Math.PI, 2 * Math.PI);
            var solid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop>() { CurveLoop.Create(new List<Autodesk.Revit.DB.Curve>() { firstHalf, secondHalf }) }, segment.Normalize(), segment.GetLength());
            solids.Add(solid);
        }
        return solids;
    }
}
