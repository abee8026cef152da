using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Gives faces for either a TopographySurface or a Mesh.
/// </summary>
internal interface IFaceProvider2
{
    IList<Face> GetSurfaceFaces(TopographySurface surface);

    IList<Face> GetMeshFaces(Mesh mesh);
}
