using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <summary>
/// Extends the failure handler and the failures preprocessor.
/// </summary>
internal interface SketchService : IFailureHandler, IFailuresPreprocessor
{
    bool IsMessagePostingNeeded { get; }
    /// <summary>
    /// Points that failed, alongside a posting flag.
    /// </summary>
    IList<XYZ> FailingPoints { get; }
}
