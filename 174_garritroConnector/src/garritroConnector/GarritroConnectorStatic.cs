/*
 * Static entry points that build a new GarritroConnector on every call, passing the element's or
 * given document, and then hand the request to it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;

namespace garritroConnector
{
    public class GarritroConnectorStatic
    {
        public GarritroConnectorStatic()
        {
        }

        public static bool IsTopoSolid(Element element)
        {
            return new GarritroConnector(element.Document).IsTopoSolid(element);
        }

        public static ISelectionFilter GetSelectionFilter(Document doc)
        {
            return new GarritroConnector(doc).GetSelectionFilter();
        }

        public static List<GeometryObject> GetListToposolidGeometryObject(Element element)
        {
            // Makes the internal GetToposolidGeometry public, so the element must be a Toposolid.
            return new GarritroConnector(element.Document).GetToposolidGeometry(element);
        }
    }
}
