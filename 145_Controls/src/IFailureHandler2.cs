using Autodesk.Revit.DB;

/// <summary>
/// Also a failures preprocessor, so it can be set on a transaction's failure options.
/// </summary>
internal interface IFailureHandler2 : IFailuresPreprocessor
{
    void HandleFailures(Transaction p0);
}
