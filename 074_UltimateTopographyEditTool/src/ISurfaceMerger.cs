using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on SurfaceChildCopier, its implementation.
/// </summary>
internal interface ISurfaceMerger
{
    void MergeSurfaces(TopographySurface target, TopographySurface source);
}
