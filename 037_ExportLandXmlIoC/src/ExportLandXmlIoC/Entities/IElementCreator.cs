/*
 * Contract for creating a shape element from geometry and returning its id.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ExportLandXmlIoC.Entities
{
    interface IElementCreator
    {
        ElementId CreateDirectShape(Document doc, IList<GeometryObject> geometries);
    }
}
