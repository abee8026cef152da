/*
 * Contract deciding, within a tolerance, whether hole loops form a valid hole against floor loops.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IHoleValidator
{
    bool IsValidHole(Document document, IList<CurveLoop> holeLoops, IList<CurveLoop> floorLoops, double tolerance);
}
