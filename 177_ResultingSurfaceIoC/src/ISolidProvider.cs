using Autodesk.Revit.DB;

using System.Collections.Generic;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ISolidProvider
{
    /// <summary>
    /// Gets solids from an element or from its geometry.
    /// </summary>
    IList<Solid> GetSolids(Element element);

    IList<Solid> GetSolids(GeometryElement geometryElement);
}
