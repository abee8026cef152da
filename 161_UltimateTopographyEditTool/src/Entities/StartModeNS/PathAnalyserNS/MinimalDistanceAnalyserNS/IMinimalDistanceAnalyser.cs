/*
 * Declares a path computation from two ITopoPoint ends, a point set, existing Curves and a
 * PreliminaryPath value. It returns a named tuple of Curves and XYZ points.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PathAnalyserNS.MinimalDistanceAnalyserNS
{
    interface IMinimalDistanceAnalyser
    {
        (IList<Curve> curves, IList<XYZ> points) GetPoints(ITopoPoint firstPoint, ITopoPoint secondPont, IList<ITopoPoint> set,
            IList<Curve> curves, PreliminaryPath preliminaryPath);
    }
}
