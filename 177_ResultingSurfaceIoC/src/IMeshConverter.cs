using System.Collections.Generic;

using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface IMeshConverter
{
    /// <summary>
    /// Converts between Revit meshes and ITriangle lists in both directions. The overload is chosen
    /// by argument type.
    /// </summary>
    IList<ITriangle> Convert(Mesh mesh);

    IList<ITriangle> Convert(IList<MeshTriangle> meshTriangles);

    IList<GeometryObject> Convert(IList<ITriangle> triangles);

    /// <summary>
    /// The only overload that produces a Revit Mesh; it needs the document and an int argument.
    /// </summary>
    Mesh Convert(Document document, IList<ITriangle> triangles, int value);
}
