/*
 * Creates the selection filters used when picking floors. The floors-with-isogypsums filter is a
 * snapshot: it collects the parent floors of existing isogypsums when created and admits just
 * those ids, so isogypsums added or removed afterwards are not reflected.
 */
using AI.RevitFloorIsogypsumGenerator.Services;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;


namespace AI.RevitFloorIsogypsumGenerator.Entities.ModelSelection
{
    public class RevitSelectionFiltersFactory : ISelectionFiltersFactory
    {
        private readonly IIsogypsumsCollector isogypsumsCollector;


        public RevitSelectionFiltersFactory(IIsogypsumsCollector isogypsumsCollector)
        {
            this.isogypsumsCollector = isogypsumsCollector;
        }


        public ISelectionFilter CreateFloorOrRoofSelectionFilter()
        {
            return new FloorOrRoofSelectionFilter();
        }

        public ISelectionFilter CreateFloorsSelectionFilter()
        {
            return new FloorsSelectionFilter();
        }

        public ISelectionFilter CreateFloorsWithGypsumsSelectionFilter(Document document)
        {
            // The parent-floors collection is enumerated as the id list.
            var ids = isogypsumsCollector.FindIsogypsumsParentFloors(document);
            var result = new RevitPredefinedListSelectionFilter(ids);

            return result;
        }
    }
}
