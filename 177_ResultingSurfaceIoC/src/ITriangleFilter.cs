using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

using System.Collections.Generic;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ITriangleFilter
{
    /// <summary>
    /// Filters triangles using a specific element id.
    /// </summary>
    IList<ITriangle> Filter(Document document, IList<ITriangle> triangles, ElementId elementId);

    /// <summary>
    /// Same input as above, but the flag replaces the element id.
    /// </summary>
    IList<ITriangle> Filter(Document document, IList<ITriangle> triangles, bool flag);
}
