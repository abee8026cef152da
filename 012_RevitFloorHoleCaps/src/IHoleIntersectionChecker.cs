/*
 * Contract answering whether given curve loops have intersections within a Document.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IHoleIntersectionChecker
{
    bool HasIntersections(Document document, IList<CurveLoop> curveLoops);
}
