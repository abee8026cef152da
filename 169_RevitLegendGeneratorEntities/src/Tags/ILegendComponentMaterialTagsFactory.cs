using System.Collections.Generic;
using Autodesk.Revit.DB;
using RevitLegendGenerator.Entities.Options;

namespace RevitLegendGenerator.Entities.Tags
{
    public interface ILegendComponentMaterialTagsFactory
    {
        IReadOnlyCollection<ElementId> TagComponent(Element legendComponent, TagCreationOptions tagCreationOptions);
    }
}
