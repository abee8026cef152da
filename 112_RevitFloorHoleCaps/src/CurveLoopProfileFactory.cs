/*
 * Turns a flat list of curve loops into hole profiles. The IFC sort utility groups the loops into
 * an outer boundary followed by the loops nested inside it. Each group becomes one profile, with
 * the outer loop as its boundary and the remaining loops added as openings.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;

using RevitFloorHoleCaps.Entities.Holes.Profiles;

namespace RevitFloorHoleCaps; // the floor hole caps' own classes: other parts hold global classes of the same names

internal sealed class CurveLoopProfileFactory : ProfileBuilderBase
{
    public CurveLoopProfileFactory()
    {
    }

    public IList<IHoleProfile> CreateProfiles(Document doc, IList<CurveLoop> loops)
    {
        var loopsCollection = SortLoops(loops);
        // A failure while sorting yields null, which is reported as no profiles rather than as an
        // exception.
        if (loopsCollection is null)
        {
            return new List<IHoleProfile>();
        }

        return loopsCollection
            .Select(ProcessLoopsGroup)
            .Where(holeProfile => holeProfile != null)
            .ToList();
    }

    private IHoleProfile ProcessLoopsGroup(IList<CurveLoop> loopsGroup)
    {
        var profileLoop = loopsGroup.FirstOrDefault();
        if (profileLoop is null)
        {
            return null;
        }

        var holeProfile = new HoleProfile(GeometryHelpers.ToCurveArray(profileLoop));
        // Index 0 is the outer loop already used for the profile, so openings start at 1.
        for (var i = 1; i < loopsGroup.Count; i++)
        {
            var holeLoop = loopsGroup[i];
            var hole = GeometryHelpers.ToCurveArray(holeLoop);
            holeProfile.AddOpening(hole);
        }

        return holeProfile;
    }

    private IList<IList<CurveLoop>> SortLoops(IList<CurveLoop> loops)
    {
        try
        {
            return ExporterIFCUtils.SortCurveLoops(loops);
        }
        catch
        {
            return null;
        }
    }
}
