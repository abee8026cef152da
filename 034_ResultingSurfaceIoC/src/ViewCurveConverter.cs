namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;

/// <inheritdoc />
internal sealed class ViewCurveConverter : SurfaceCreatorBase
{
    #region Fields

    /// <summary>
    /// Document of the current run, set before any curves are converted.
    /// </summary>
    private Document? _doc;

    #endregion
}
