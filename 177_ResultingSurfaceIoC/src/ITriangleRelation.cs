using System.Collections.Generic;

using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ITriangleRelation
{
    /// <summary>
    /// Checks connectivity between two triangle sets; the overload below checks a single set.
    /// </summary>
    bool IsConnected(Document document, IList<ITriangle> triangles, IList<ITriangle> otherTriangles);

    bool IsConnected(Document document, IList<ITriangle> triangles);
}
