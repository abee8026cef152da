using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;

namespace ArrangeConnector.Implementation
{
    // The calls that differ between host versions; ArrangeConnector picks one implementation by version.
    internal interface IArrangeConnector
    {
        ISelectionFilter GetSelectionFilter();

        bool isElementAffectingWall(Element el);

        List<Curve> GetTopoSolidGeometry(Document doc, double minX, double minY, double maxX, double maxY, List<ElementId> hideIds);

        ElementFilter GetToposoilidFilter();
    }
}
