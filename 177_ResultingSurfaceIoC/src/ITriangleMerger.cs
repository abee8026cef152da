using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Three overloads that differ only in their inputs and return type: a list, a bool result, or a
/// double result.
/// </summary>
internal interface ITriangleMerger
{
    IList<ITriangle> Merge(Document document, IList<ITriangle> triangles, EnvPoint point);

    bool Merge(Document document, IList<ITriangle> triangles, IList<ITriangle> otherTriangles, EnvPoint point);

    double Merge(Document document, IList<ITriangle> triangles, EnvPoint point, bool flag);
}
