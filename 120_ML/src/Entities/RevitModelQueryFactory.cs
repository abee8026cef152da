/*
 * Builds the Revit element filters that the rest of the code uses to find its own elements. Most
 * of them pair an element class filter with an ExtensibleStorageFilter on a schema GUID from
 * ElementStoragePlugin, so an element passes only if it has that class and carries an entity of
 * that schema. The last two filters match by class or category alone, for levels and for base
 * points.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ML.Entities
{
    public class RevitModelQueryFactory : IModelQueryFactory
    {
        /// <summary>
        /// Matches curve elements that carry the schema under ElementStoragePlugin.SchemaGuid.
        /// </summary>
        public ElementFilter CreateIsogypsumWithTextNoteIdentityFilter()
        {
            return new LogicalAndFilter(new ElementClassFilter(typeof(CurveElement)), new ExtensibleStorageFilter(new System.Guid(ElementStoragePlugin.SchemaGuid)));
        }

        public ElementFilter CreateIsogypsumElevationTextNotesFilter()
        {
            // Matches only text notes that carry the elevation schema; Execute in
            // RevitModelLinesRibbon builds the same filter inline.
            return new LogicalAndFilter(new ElementClassFilter(typeof(TextNote)), new ExtensibleStorageFilter(new System.Guid(ElementStoragePlugin.SchemaGuidELEVATION)));
        }

        public ElementFilter CreateCrossLineDataStoragesFilter()
        {
            return new LogicalAndFilter(new ElementClassFilter(typeof(DataStorage)), new ExtensibleStorageFilter(new System.Guid(ElementStoragePlugin.SchemaGuidCrosslines)));
        }

        public ElementFilter CreateAdditionalCrossLineDataStoragesFilter()
        {
            return new LogicalAndFilter(new ElementClassFilter(typeof(DataStorage)), new ExtensibleStorageFilter(new System.Guid(ElementStoragePlugin.SchemaGuidAdditionalCrosslines)));
        }

        public ElementFilter LevelFilterForTextNoteUpdater()
        {
            return new ElementClassFilter(typeof(Level));
        }

        /// <summary>
        /// Passes an element in either the project base point category or the survey point
        /// category.
        /// </summary>
        public ElementFilter PBPorSurveyFilterForTextNoteUpdater()
        {
            return new LogicalOrFilter(new ElementCategoryFilter(BuiltInCategory.OST_ProjectBasePoint), new ElementCategoryFilter(BuiltInCategory.OST_SharedBasePoint));
        }
    }
}
