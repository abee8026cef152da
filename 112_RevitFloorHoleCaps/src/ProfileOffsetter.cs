/*
 * Applies an offset to each hole profile through its own MakeOffset call and sorts the profiles by
 * whether that call succeeded. Profiles that failed go to the injected handler, and its result
 * decides the outcome. A ProfileNotChanged code discards every profile, including the successful
 * ones. Any other code appends the handler's profiles to the successful ones.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Autodesk.Revit.DB;

using RevitFloorHoleCaps.Entities.Holes.Profiles;

namespace RevitFloorHoleCaps; // the floor hole caps' own classes: other parts hold global classes of the same names

internal sealed class ProfileOffsetter : IProfileOffsetter
{
    private readonly IStartupHandler profileOffsetProcessor;
    private Document doc;

    public ProfileOffsetter(IStartupHandler profileOffsetProcessor)
    {
        this.profileOffsetProcessor = profileOffsetProcessor;
    }

    public IReadOnlyCollection<IHoleProfile> OffsetProfiles(Document doc, IReadOnlyCollection<IHoleProfile> holeProfiles, double offset)
    {
        // Offsets under 1e-4 in magnitude count as zero and return the input collection itself,
        // without calling MakeOffset.
        if (IsNullOffset(offset))
        {
            return holeProfiles;
        }

        SetDocument(doc);

        var appliedHoleProfiles = new List<IHoleProfile>();
        var rejectedHoleProfiles = new List<IHoleProfile>();

        foreach (var holeProfile in holeProfiles)
        {
            // MakeOffset reports success as a bool, and the same profile object is kept in either
            // list.
            var result = holeProfile.MakeOffset(doc, offset);
            if (result)
            {
                appliedHoleProfiles.Add(holeProfile);
            }
            else
            {
                rejectedHoleProfiles.Add(holeProfile);
            }
        }

        // When no profile failed, the handler is not called at all.
        if (!CollectionChecks.HasItems(rejectedHoleProfiles))
        {
            return new ReadOnlyCollection<IHoleProfile>(appliedHoleProfiles);
        }

        return MakeFinalProfilesOffset(doc, appliedHoleProfiles, rejectedHoleProfiles);
    }

    private void SetDocument(Document doc)
    {
        this.doc = doc;
    }

    private IReadOnlyCollection<IHoleProfile> MakeFinalProfilesOffset(Document doc, List<IHoleProfile> appliedHoleProfiles, List<IHoleProfile> rejectedHoleProfiles)
    {
        var profileOffsetResult = profileOffsetProcessor.CanCreateFloors(doc, rejectedHoleProfiles);
        var (resultCode, finalHoleProfiles) = profileOffsetResult;

        if (resultCode.Equals(SplitResult.ProfileNotChanged))
        {
            // For example, two successes and one failure with this code yield an empty collection,
            // not the two successes.
            return new ReadOnlyCollection<IHoleProfile>(new List<IHoleProfile>());
        }

        return new ReadOnlyCollection<IHoleProfile>(appliedHoleProfiles.Concat(finalHoleProfiles).ToList());
    }

    private bool IsNullOffset(double offset)
    {
        return System.Math.Abs(offset) < 1e-4;
    }
}
