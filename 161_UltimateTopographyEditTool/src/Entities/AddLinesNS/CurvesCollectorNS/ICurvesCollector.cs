/*
 * Declares collecting Revit curves from a GeometryObject, returned as an IEnumerable that may be
 * evaluated lazily.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.CurvesCollectorNS
{
    internal interface ICurvesCollector
    {
        IEnumerable<Curve> CollectCurves(GeometryObject geometryObject);
    }
}
