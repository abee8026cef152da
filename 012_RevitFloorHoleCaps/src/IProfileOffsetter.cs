/*
 * Contract returning hole profiles offset by a given distance, working within a Document.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RevitFloorHoleCaps.Entities.Holes.Profiles;

internal interface IProfileOffsetter
{
    IReadOnlyCollection<IHoleProfile> OffsetProfiles(Document document, IReadOnlyCollection<IHoleProfile> profiles, double offset);
}
