/*
 * Failure preprocessor that silently deletes a fixed set of warnings: inaccurate sketch lines and
 * floor overlaps, plus toposolid overlaps when a feature flag allows. Other messages are left
 * untouched, and processing always continues.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using static RevitFloorHoleCaps.IoC.IoCContainer;

namespace RevitFloorHoleCaps.Utils.Extensions
{
    public class LineOffAxis : IFailuresPreprocessor
    {
        public FailureProcessingResult PreprocessFailures(FailuresAccessor a)
        {
            var preprocessors = GetFailuresPreprocessors();

            foreach (var f in a.GetFailureMessages())
            {
                var id = f.GetFailureDefinitionId();

                // Messages are matched by failure definition id only.
                if (preprocessors.Contains(id))
                {
                    a.DeleteWarning(f);
                }

            }

            return FailureProcessingResult.Continue;

        }

        private IList<FailureDefinitionId> GetFailuresPreprocessors()
        {
            var list = new List<FailureDefinitionId>()
            {
                BuiltInFailures.InaccurateFailures.InaccurateSketchLine,
                BuiltInFailures.OverlapFailures.FloorsOverlap
            };

            // FeatureFlags is taken from the container; when SupportTransparency returns false,
            // only the two base ids are used.
            var toposolidSettings = ResolveMain<FeatureFlags>();

            var isNewToposolidFloor = toposolidSettings.SupportTransparency();

            if (!isNewToposolidFloor)
                return list;

            return GetTopoFailuresPreprocessors(list);
        }

        private IList<FailureDefinitionId> GetTopoFailuresPreprocessors(List<FailureDefinitionId> list)
        {
            var topoSolid = new List<FailureDefinitionId>()
            {
                BuiltInFailures.OverlapFailures.ToposolidOverlap,
                BuiltInFailures.OverlapFailures.ToposolidFloorOverlap
            };

            // Concat appends the two toposolid ids to the two base ids, giving four in total.
            return list.Concat(topoSolid).ToList();
        }
    }
}
