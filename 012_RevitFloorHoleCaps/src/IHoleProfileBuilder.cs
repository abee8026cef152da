/*
 * Contract turning a document's curve loops into a list of hole profiles.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RevitFloorHoleCaps.Entities.Holes.Profiles;

internal interface IHoleProfileBuilder
{
    IList<IHoleProfile> BuildProfiles(Document document, IList<CurveLoop> curveLoops);
}
