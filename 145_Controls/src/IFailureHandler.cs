using Autodesk.Revit.DB;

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
