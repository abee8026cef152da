// Stand-in for the host (Revit API): a handler of the failures posted in a transaction, before it commits.

namespace Autodesk.Revit.DB
{
    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }
}
