using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IGeometryExtractor
{
    /// <summary>
    /// Splits one mesh.
    /// </summary>
    IList<GeometryObject> ExtractGeometry(Mesh p0);
}
