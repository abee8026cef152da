using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Intersects triangles with each other, in parallel parts.
/// </summary>
internal interface TriangleIntersector
{
    IList<ITriangle> GetTriangles(Document m_document, IList<ITriangle> top_triangles, IList<ITriangle> bottom_triangles);
}
