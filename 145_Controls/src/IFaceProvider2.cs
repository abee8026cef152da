using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

/// <summary>
/// Gives faces for either a TopographySurface or a Mesh.
/// </summary>
internal interface IFaceProvider2
{
    IList<Face> GetSurfaceFaces(TopographySurface surface);

    IList<Face> GetMeshFaces(Mesh mesh);
}
