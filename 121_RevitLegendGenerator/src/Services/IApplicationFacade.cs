using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitLegendGenerator.Entities.Options;

namespace RevitLegendGenerator.Services
{
    public interface IApplicationFacade
    {
        ElementId CreateLegend(UIDocument uiDocument, LegendCreationOptions options);

        void UpdateLegends(UIDocument uiDocument, LegendCreationOptions options);
    }
}
