/*
 * Holds the two kinds of curb failure: ids of railings whose openings failed, and railing paths
 * that failed. Each flag reports whether its list has entries.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace PasteCurb.Common.DTOClasses
{
    public class CurbFailureResult
    {
        private readonly IList<ElementId> _railingsWithFailingOpeningIds;
        private readonly IList<IList<Curve>> _failingRailingPaths;
        public CurbFailureResult(IList<ElementId>  railingsWithFailingOpeningIds, IList<IList<Curve>> failingRailingPats)
        {
            _railingsWithFailingOpeningIds = railingsWithFailingOpeningIds;
            _failingRailingPaths = failingRailingPats;
        }

        public IList<ElementId> RailingsWithFailingOpeningIds => _railingsWithFailingOpeningIds;
        public IList<IList<Curve>> FailingRailingPaths => _failingRailingPaths;
        /// <summary>
        /// Enumerable.Any throws if the list passed to the constructor was null.
        /// </summary>
        public bool IsRailingFailingErrorMessageNeeded => FailingRailingPaths.Any();
        public bool IsOpeningFailingErrorMessageNeeded => RailingsWithFailingOpeningIds.Any();
    }
}
