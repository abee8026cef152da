namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ExportLandXmlIoC.Entities;

class DirectShapeFactory : IElementCreator
{
    /// <summary>
    /// Any error, such as an invalid category or geometry rejected by SetShape, gives
    /// InvalidElementId. Callers check for that value. Must run inside an open transaction.
    /// </summary>
    public ElementId CreateDirectShape(Document doc, IList<GeometryObject> geometries)
    {
        try
        {
            var directShape = DirectShape.CreateElement(doc, new ElementId(DependencyContainer.GetCurrentState().DirectShapeCategory));
            directShape.SetShape(geometries);
            return directShape.Id;
        }
        catch (System.Exception)
        {
            return ElementId.InvalidElementId;
        }
    }
}
