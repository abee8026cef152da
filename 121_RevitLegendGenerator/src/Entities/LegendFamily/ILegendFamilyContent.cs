using Autodesk.Revit.DB;
using RevitLegendGenerator.Entities.Options;

namespace RevitLegendGenerator.Entities.LegendFamily
{
    public interface ILegendFamilyContent
    {
        void CreateContent(Document familyDocument, ThumbnailOptions thumbnailOptions, int thumbnailsCount);
    }
}
