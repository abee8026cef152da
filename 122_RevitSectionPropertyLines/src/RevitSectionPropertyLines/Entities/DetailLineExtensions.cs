using Autodesk.Revit.DB;
using RevitSectionPropertyLines.Entities.Lines;
using RevitSectionPropertyLines.IoC;

namespace RevitSectionPropertyLines.Entities
{
    internal static class DetailLineExtensions
    {
        /// <summary>
        /// A projection line still belongs to the section when its sketch line exists, runs across
        /// the view and lies within its depth.
        /// </summary>
        public static bool IsSectionPropertyLineProjection(this DetailLine line, Document doc)
        {
            return IoCContainer.MainResolve<IPropertyLineSketchLinesCollector>().IsValidSketchProjectionDetailIne(line);
        }
    }
}
