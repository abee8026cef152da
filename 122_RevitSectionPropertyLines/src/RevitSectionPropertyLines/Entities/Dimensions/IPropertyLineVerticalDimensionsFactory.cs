using Autodesk.Revit.DB;

namespace RevitSectionPropertyLines.Entities.Dimensions
{
    public interface IPropertyLineVerticalDimensionsFactory
    {
        Range FindDimensions(View view);
    }
}
