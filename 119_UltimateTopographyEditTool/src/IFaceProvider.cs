namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Faces from a topography surface or a mesh.
/// </summary>
internal interface IFaceProvider
{
    System.Collections.Generic.IList<Autodesk.Revit.DB.Face> GetFaces(Autodesk.Revit.DB.Architecture.TopographySurface surface);
    System.Collections.Generic.IList<Autodesk.Revit.DB.Face> GetMeshFaces(Autodesk.Revit.DB.Mesh mesh);
}
