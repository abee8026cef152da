namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;

internal sealed class WarningSuppressor : IFailuresPreprocessor
{
    /// <summary>
    /// Every warning is deleted so the transaction commits without showing warning dialogs.
    /// </summary>
    FailureProcessingResult Autodesk.Revit.DB.IFailuresPreprocessor.PreprocessFailures(FailuresAccessor failuresAccessor)
    {
        failuresAccessor.DeleteAllWarnings();
        return FailureProcessingResult.Continue;
    }
}
