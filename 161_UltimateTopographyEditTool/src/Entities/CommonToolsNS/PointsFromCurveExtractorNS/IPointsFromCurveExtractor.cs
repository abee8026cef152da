/*
 * Extract takes an ITopoElement and a curve list and returns a list of XYZ lists rather than one
 * flat list.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

using UltimateTopographyEditTool.Common.DTO.TopoElementNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PointsFromCurveExtractorNS
{
    internal interface IPointsFromCurveExtractor
    {
        IList<IList<XYZ>> Extract(ITopoElement topoElement, IList<Curve> curves);
    }
}
