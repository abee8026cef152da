using Autodesk.Revit.DB;

using System.Collections.Generic;

internal interface ISolidProvider
{
    /// <summary>
    /// Gets solids from an element or from its geometry.
    /// </summary>
    IList<Solid> GetSolids(Element element);

    IList<Solid> GetSolids(GeometryElement geometryElement);
}
