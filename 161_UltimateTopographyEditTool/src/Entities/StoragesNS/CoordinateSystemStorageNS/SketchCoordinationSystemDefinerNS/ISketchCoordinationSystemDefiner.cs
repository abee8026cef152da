/*
 * Builds a SketchCoordinationSystem from a list of CurveElement objects and a Double elevation
 * value.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS.SketchCoordinationSystemDefinerNS
{
    internal interface ISketchCoordinationSystemDefiner
    {
        SketchCoordinationSystem Create(IList<CurveElement> curveElements, Double elevation);
    }
}
