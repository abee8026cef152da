using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Terrain surface builder holding only a document reference.
/// </summary>
internal sealed class TopoSurfaceBuilder
{        
    private Document _Doc;
}
