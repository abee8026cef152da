using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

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
