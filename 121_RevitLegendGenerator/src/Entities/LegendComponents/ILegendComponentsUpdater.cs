using Autodesk.Revit.DB;
using RevitLegendGenerator.Entities.Options;

namespace RevitLegendGenerator.Entities.LegendComponents
{
    public interface ILegendComponentsUpdater
    {
        void UpdateLegendComponent(Element legendComponent, LegendCreationOptions options);
    }
}
