using Autodesk.Revit.DB;
using RevitLegendGenerator.Entities.Options;

namespace RevitLegendGenerator.Entities.LegendFamily
{
    public interface ILegendFamilySymbolFactory
    {
        ElementId CreateRangeFamilySymbol(Document document, LegendCreationOptions creationOptions);
    }
}
