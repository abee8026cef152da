/*
 * Contract creating hole profiles from an outer curve array, its opening arrays and an elevation.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RevitFloorHoleCaps.Entities.Holes.Profiles;

internal interface IHoleProfileCreator
{
    IList<IHoleProfile> CreateProfiles(Document document, CurveArray profile, IList<CurveArray> openings, double elevation);
}
