using Autodesk.Revit.DB;

/// <summary>
/// Reset clears builder state between builds.
/// </summary>
internal interface ITopoSurfaceBuilder
{
    void Reset();

    /// <summary>
    /// Each inner list is one curve loop.
    /// </summary>
    SurfaceBuildResult BuildSurface(Document doc, IList<IList<Curve>> curveLoops);

    IList<ElementId> GetSurfaceElementIds(Document doc);
}
