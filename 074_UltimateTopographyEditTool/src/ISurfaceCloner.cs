using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on SurfaceRegenerator, its implementation.
/// </summary>
internal interface ISurfaceCloner
{
    TopographySurface Clone(TopographySurface surface);
}
