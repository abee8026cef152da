using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Also a failures preprocessor, so it can be set on a transaction's failure options.
/// </summary>
internal interface IFailureHandler2 : IFailuresPreprocessor
{
    void HandleFailures(Transaction p0);
}
