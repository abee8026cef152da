/*
 * Supplies the two selection filters used for picking: one for model lines and one for isogypsums
 * or their text.
 */
namespace ML.Entities.Selection {
    using ML.Entities.Selection.Filters;

    using Autodesk.Revit.UI.Selection;
    public class RevitSelectionFiltersFactory: ISelectionFiltersFactory {
        public RevitSelectionFiltersFactory() {
        }
        public ISelectionFilter CreateModelLinesSelectionFilter() {
            return new ModelCurvesSelectionFilter();
        }
        public ISelectionFilter CreateIsogypsumOrIsogypsumTextSelectionFilter() {
            return new IsogypsumOrIsogypsumTextSelectionFilter();
        }
    }
}
