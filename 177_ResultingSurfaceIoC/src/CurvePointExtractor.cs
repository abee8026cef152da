using System.Collections.Generic;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The points where the lines cross one another: each pair once.
/// </summary>
internal sealed class CurvePointExtractor : LinePointExtractor
{
    public IList<EnvPoint> GetExtremities(IList<IRevitLine> lines)
    {
        var points = new List<EnvPoint>();
        for (var i = 0; i < lines.Count; i++)
        {
            for (var j = i + 1; j < lines.Count; j++)
            {
                var point = lines[i].Intersect(lines[j]);
                if (point != null)
                    points.Add(point);
            }
        }
        return points;
    }
}
