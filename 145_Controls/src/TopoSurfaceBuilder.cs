using Autodesk.Revit.DB;

/// <summary>
/// Terrain surface builder holding only a document reference.
/// </summary>
internal sealed class TopoSurfaceBuilder
{        
    private Document _Doc;
}
