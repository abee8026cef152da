using System.Collections.Generic;

using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

internal interface ITriangleRefiner2
{
    /// <summary>
    /// Refines triangles; the overloads add a flag or vertical borders.
    /// </summary>
    IList<ITriangle> Refine(Document document, IList<ITriangle> triangles);

    IList<ITriangle> Refine(Document document, IList<ITriangle> triangles, bool flag);

    IList<ITriangle> Refine(Document document, IList<ITriangle> triangles, IList<IVerticalBorder> borders);
}
