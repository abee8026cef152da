using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitSectionPropertyLines.Entities.SectionLineBuilderNS
{
    public interface ISectionLineBuilder
    {
        void RebuildPropertyLinesOnAllViews(Document doc, IList<Element> propertyLines);

        void RebuildOnViews(Document doc, IList<View> views, bool isNewCreation);

        void RemoveOrphanedSectionPropertyLinesFromAllViews(Document doc);
    }
}
