using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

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
