using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitLegendGenerator.Entities.UI
{
    public interface ILegendView
    {
        void ZoomToLegendComponents(UIDocument uiDocument, ElementId viewId, IEnumerable<ElementId> components);
    }
}
