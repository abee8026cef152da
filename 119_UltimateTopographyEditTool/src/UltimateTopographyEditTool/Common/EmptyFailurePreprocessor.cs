/*
 * Failure preprocessor that leaves every failure untouched and always tells Revit to continue with
 * normal failure processing.
 */
using Autodesk.Revit.DB;


namespace UltimateTopographyEditTool.Common
{
    public class EmptyFailurePreprocessor : IFailuresPreprocessor
    {
        public EmptyFailurePreprocessor()
        {
        }
        
        
        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            return FailureProcessingResult.Continue;
        }
    }
}
