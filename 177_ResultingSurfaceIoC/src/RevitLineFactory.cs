using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Wraps a bound Revit line between two points; Line.CreateBound throws when the points are too
/// close together.
/// </summary>
internal sealed class RevitLineFactory : ILineFactory
{
    public IRevitLine CreateLine(EnvPoint startPoint, EnvPoint endPoint)
    {
        return new RevitLineWrapper(Line.CreateBound(startPoint.ToXYZ(), endPoint.ToXYZ()));
    }
}
