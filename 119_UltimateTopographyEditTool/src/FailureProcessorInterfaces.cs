using System.Windows;
using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Combines the transaction hookup of TransactionSetter with failure reporting, so one object can
/// be attached to a transaction and queried afterwards.
/// </summary>
internal interface FailureProcessorBase : TransactionSetter, IFailuresPreprocessor
{
    /// <summary>
    /// Lets the caller decide whether to show a message once the transaction ends, rather than the
    /// failure handler posting it.
    /// </summary>
    bool IsMessagePostingNeeded { get; }

    /// <summary>
    /// Locations collected for failures, so they can be shown to the user after the transaction
    /// ends.
    /// </summary>
    IList<XYZ> FailingPoints { get; }
}

/// <summary>
/// A failures preprocessor that is told which transaction it serves before that transaction
/// commits.
/// </summary>
internal interface TransactionSetter : IFailuresPreprocessor
{
    void Set(Transaction transaction);
    /// <summary>
    /// These flags describe a failed slab shape edit or cut, so they are only meaningful after the
    /// transaction has run.
    /// </summary>
    bool IsSlabShapeEditorFailed { get; }
    bool IsCuttingFailed { get; }
}

/// <summary>
/// Same role as TransactionSetter, but without the failure flags.
/// </summary>
internal interface IFailurePreprocessor : IFailuresPreprocessor
{
    void SetTransaction(Transaction transaction);
}
