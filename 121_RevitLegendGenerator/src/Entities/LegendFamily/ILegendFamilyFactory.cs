using Autodesk.Revit.DB;
using RevitLegendGenerator.Entities.Options;

namespace RevitLegendGenerator.Entities.LegendFamily
{
    public interface ILegendFamilyFactory
    {
        Document CreateLegendFamilyDocument(Document projectDocument, ThumbnailOptions thumbnailOptions, int thumbnailsCount);
    }
}
