using Autodesk.Revit.DB.Structure;
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IVertexSetter
{
    /// <summary>
    /// Sets the solid's vertices from the given points.
    /// </summary>
    void SetVertices(Toposolid p0, IList<XYZ> p1);
}
