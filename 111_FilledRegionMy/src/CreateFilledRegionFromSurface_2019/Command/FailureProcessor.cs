/*
 * Deletes all warnings a transaction reports and returns Continue, so warnings alone do not stop
 * the commit.
 */
using Autodesk.Revit.DB;

namespace CreateFilledRegionFromSurface_2019.Command
{
    public class FailureProcessor : IFailuresPreprocessor
    {

        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            failuresAccessor.DeleteAllWarnings();
            return FailureProcessingResult.Continue;
        }
    }
}
