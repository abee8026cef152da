using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IGeometryExtractor
{
    /// <summary>
    /// Splits one mesh.
    /// </summary>
    IList<GeometryObject> ExtractGeometry(Mesh p0);
}
