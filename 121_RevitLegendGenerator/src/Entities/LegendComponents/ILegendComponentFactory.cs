using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.LegendComponents
{
    public interface ILegendComponentFactory
    {
        ILegendComponent Create(View legendView, ElementId symbolId);
    }
}
