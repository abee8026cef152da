using RTree;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;
using Document = Autodesk.Revit.DB.Document;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Builds the resulting surface from the triangles, keeping those that belong to it.
/// </summary>
internal interface TriangleFilter2 : IDisposable
{
    bool IsTriangleValid(ITriangle t);

    IList<ITriangle> BuildResultingSurface(Document doc, IList<ITriangle> patch, IList<ITriangle> triangles);

    IList<ITriangle> BuildValidatedSurface(Document doc, IList<ITriangle> patch, IList<ITriangle> triangles);

    IList<ITriangle> BuildBorderedSurface(Document doc, IList<ITriangle> patch, IList<ITriangle> triangles);

    void ResetTriangles(IList<ITriangle> triangles);

    EnvPoint FindNearestSurfacePoint(EnvPoint p, bool skip = true, bool withoutInfinite = true);

    IList<ITriangle> SelectTrianglesAgainst(IList<ITriangle> triangles, IList<ITriangle> T);

    void ClassifyTriangles(Document doc, IList<ITriangle> triangles, IList<ITriangle> T);

    bool ShouldKeepTriangle(ITriangle t);

    IList<ITriangle> Filter(IList<ITriangle> triangles);
}
