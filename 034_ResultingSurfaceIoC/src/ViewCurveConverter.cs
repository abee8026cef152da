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
