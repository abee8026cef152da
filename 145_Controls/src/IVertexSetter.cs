using Autodesk.Revit.DB.Structure;
using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IVertexSetter
{
    /// <summary>
    /// Sets the solid's vertices from the given points.
    /// </summary>
    void SetVertices(Toposolid p0, IList<XYZ> p1);
}
