using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Inherits IFailuresPreprocessor, so Revit calls PreprocessFailures on it when a transaction it is
/// attached to is committed.
/// </summary>
internal interface IFailureHandler : IFailuresPreprocessor
{
    /// <summary>
    /// Set takes the transaction the handler works with.
    /// </summary>
    void Set(Transaction transaction);

    bool IsSlabShapeEditorFailed { get; }

    bool IsCuttingFailed { get; }
}
