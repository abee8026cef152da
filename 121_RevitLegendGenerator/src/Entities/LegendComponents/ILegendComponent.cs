using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.LegendComponents
{
    public interface ILegendComponent
    {
        Element CreateComponent();
    }
}
