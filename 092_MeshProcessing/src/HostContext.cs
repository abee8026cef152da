using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <summary>
/// A shape element in the document that holds the session's geometry.
/// </summary>
internal interface HostContext
{
    void CreateShape(Document document);

    void SetGeometry(IList<GeometryObject> geometryObjects);
}
