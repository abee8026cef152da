using System.Collections.Generic;

using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ITriangleRefiner2
{
    /// <summary>
    /// Refines triangles; the overloads add a flag or vertical borders.
    /// </summary>
    IList<ITriangle> Refine(Document document, IList<ITriangle> triangles);

    IList<ITriangle> Refine(Document document, IList<ITriangle> triangles, bool flag);

    IList<ITriangle> Refine(Document document, IList<ITriangle> triangles, IList<IVerticalBorder> borders);
}
