/*
 * Returns XYZ points for a ReferenceGeometry and point lists for CurveLoops against curves.
 * SplitLinesAndGetPartsInsideCurves returns lines from crease lines and sketch curves.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidSketchIntersectorNS
{
    internal interface IToposolidSketchIntersector
    {
        IList<XYZ> GetIntersectionPoints(ReferenceGeometry referenceGeometry);

        IList<IList<XYZ>> GetIntersectionPoints(IList<CurveLoop> tcurveLoops, IList<Curve> curves);

        IList<Line> SplitLinesAndGetPartsInsideCurves(IList<Line> creases, IList<Curve> sketchCurves);
    }
}
