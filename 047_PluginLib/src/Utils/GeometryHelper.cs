/*
 * Builds solids by sweeping closed profile loops along a path, and averages two vectors.
 * _CreateSolid sweeps along a vertical path from the sketch's lowest point, while the private
 * GetSweptSolid overloads sweep one or several loops along a given path.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using CSharpFunctionalExtensions;
using PluginLib.Extensions;
using Line = Autodesk.Revit.DB.Line;
using MathNet.Spatial.Euclidean;

namespace PluginLib.Utils
{
    public static class GeometryHelper
    {
        private static Solid GetSweptSolid(CurveLoop profile, CurveLoop profile2)
        {
            var sweptSolid = GeometryCreationUtilities.CreateSweptGeometry(profile2, 0, 0,
                new List<CurveLoop>() { profile });
            return sweptSolid;
        }

        private static Solid GetSweptSolid(List<CurveLoop> profile, CurveLoop profile2)
        {
            var sweptSolid = GeometryCreationUtilities.CreateSweptGeometry(profile2, 0, 0, profile);
            return sweptSolid;
        }

        public static Solid _CreateSolid(List<List<Curve>> scketch, double height)
        {
            var curveloops = scketch.Select(a => a.CreateLoop()).ToList();
            var profile2 = new CurveLoop();

            // The path starts at the point with the smallest Z among the sketch's EndPoints. An
            // empty sketch gives no point, and null is returned instead of a solid.
            var dir = scketch.SelectMany(a => a.EndPoints()).OrderBy(a => a.Z).FirstOrDefault();

            if (dir == null)
                return null;

            var line = Line.CreateBound(dir, dir.AddAx(0, 0, height));
            profile2.Append(line);
            // The profile loops are attached to the path's first curve at parameter 0.
            var sweptSolid = GeometryCreationUtilities.CreateSweptGeometry(profile2, 0, 0, curveloops);

            return sweptSolid;
        }

        public static XYZ GetMidVector(XYZ dir1, XYZ dir2)
        {
            // The sum is halved but not normalized: (1,0,0) and (0,1,0) give (0.5,0.5,0), of
            // length about 0.707, and opposite vectors give the zero vector.
            var dirVec = (dir1 + dir2) / 2;
            return dirVec;
        }
    }
}
