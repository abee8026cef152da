/*
 * Works on the boundary sketch of a Revit Toposolid or Floor, which one of the two Init overloads
 * supplies. The other members read or replace the outline as a SketchLoop, as CurveLoops or as raw
 * curves, and sort given XYZ points into border and inner ones.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchManagerNS
{
    internal interface ISketchManager
    {
        void Init(Toposolid toposolid);
        void Init(Floor ceilingAndFloor);
        XYZ ElevatePointToSketchLevel(XYZ point);
        SketchLoop GetLoop();
        void SubstituteSketch(SketchLoop newLoop);
        void SubstituteSketch(CurveLoop curveLoop);
        void DeleteInnerPoints(IList<XYZ> xyzes);
        SketchLoop DeleteBorderPoints(IList<XYZ> points);
        double GetSketchElevation();
        IList<XYZ> GetBorderPoints(IList<XYZ> points);
        void DeletePointsWithoutSketchModifying(IList<XYZ> points);
        IList<CurveLoop> GetSketchCurveLoops();
        void ModifySketch(IList<Curve> newSketchCurves);
        IList<(XYZ, SketchCurve)> GetBorderPointsWithBorder(IList<XYZ> points);
    }
}
