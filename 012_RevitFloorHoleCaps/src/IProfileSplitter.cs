/*
 * Contract that splits hole profiles into a split result plus the resulting profiles, with a
 * separate Reset call.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RevitFloorHoleCaps.Entities.Holes.Profiles;

internal interface IProfileSplitter
{
    void Reset();

    (ProfileSplitResult Result, IList<IHoleProfile> Profiles) SplitProfiles(Document document, IList<IHoleProfile> profiles);
}
