using System.Collections.Generic;

using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface IListMerger
{
    /// <summary>
    /// Merges two point lists within a tolerance. Separate overloads handle EnvPoint and XYZ.
    /// </summary>
    IList<EnvPoint> MergePoints(IList<EnvPoint> points, IList<EnvPoint> otherPoints, bool flag, double tolerance);

    IList<XYZ> MergePoints(IList<XYZ> points, IList<XYZ> otherPoints, bool flag, double tolerance);
}
