/*
 * Carries the outcome of a curb creation pass: the ids of railings whose openings failed and the
 * curve paths of railings that failed. Two flags tell a caller which error message to show, and
 * they are computed from the lists on every read.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace PasteCurb.Common.DTOClasses;

public class CurbFailureResult
{
    private readonly IList<ElementId> _railingsWithFailingOpeningIds;
    private readonly IList<IList<Curve>> _failingRailingPats;

    public CurbFailureResult(IList<ElementId> railingsWithFailingOpeningIds,
        IList<IList<Curve>> failingRailingPats)
    {
        _railingsWithFailingOpeningIds = railingsWithFailingOpeningIds;
        _failingRailingPats = failingRailingPats;
    }

    public IList<ElementId> RailingsWithFailingOpeningIds => _railingsWithFailingOpeningIds;
    public IList<IList<Curve>> FailingRailingPaths => _failingRailingPats;
    public bool IsRailingFailingErrorMessageNeeded => FailingRailingPaths.Any();
    public bool IsOpeningFailingErrorMessageNeeded => RailingsWithFailingOpeningIds.Any();
}
