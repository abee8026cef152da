/*
 * Brings an existing legend component in line with new options. It rewrites sizing, layout and
 * material parameters on the component's type, then replaces the component's tags. The type
 * parameters and the tags use two separate transactions from the transaction factory, so a failure
 * in the second leaves the first committed.
 */
using System.Linq;
using Autodesk.Revit.DB;
using RevitLegendGenerator.Entities.Options;
using RevitLegendGenerator.Entities.Query;
using RevitLegendGenerator.Entities.Tags;
using RevitLegendGenerator.Entities.Transactions;
using RevitLegendGenerator.Utils.Extensions;

namespace RevitLegendGenerator.Entities.LegendComponents
{
    public class RevitLegendComponentsUpdater : ILegendComponentsUpdater
    {
        private readonly IModelQueryFactory _modelQueryFactory;
        private readonly ILegendComponentMaterialTagsFactory _materialTagsFactory;
        private readonly ITransactionFactory _transactionFactory;

        public RevitLegendComponentsUpdater(IModelQueryFactory modelQueryFactory, ILegendComponentMaterialTagsFactory materialTagsFactory, ITransactionFactory transactionFactory)
        {
            _modelQueryFactory = modelQueryFactory;
            _materialTagsFactory = materialTagsFactory;
            _transactionFactory = transactionFactory;
        }

        #region Implementation of ILegendComponentsUpdater

        public void UpdateLegendComponent(Element legendComponent, LegendCreationOptions options)
        {
            var document = legendComponent.Document;
            var parameter = legendComponent.get_Parameter(BuiltInParameter.LEGEND_COMPONENT);
            var symbol = document.GetElement(parameter.AsElementId());
            // Only types whose name begins with the localized prefix, compared case-insensitively,
            // are changed; other legend components return unchanged.
            if (!symbol.Name.StartsWith(LocalizedStrings.LegendNamePrefix(), System.StringComparison.OrdinalIgnoreCase))
                return;
            UpdateParameters(symbol, options);
            // Tag ids are collected before the tag transaction starts and then deleted inside it.
            var tags = GetTags(legendComponent);
            using (var trans = _transactionFactory.StartTransaction(document, "Обновление компонента", false))
            {
                if (tags.Any())
                    document.Delete(tags);
                // An invalid tag symbol id means old tags are removed and no new ones are created.
                if (!options.TagCreationOptions.TagSymbolId.Equals(ElementId.InvalidElementId))
                    _materialTagsFactory.TagComponent(legendComponent, options.TagCreationOptions);
                trans.Commit();
            }
        }

        #endregion

        private void UpdateParameters(Element symbol, LegendCreationOptions options)
        {
            using (var trans = _transactionFactory.StartTransaction(symbol.Document, "Обновление параметров типа", false))
            {
                // The ?. operator skips parameters the family does not define; isVerticalLayout is
                // set to 1 or 0 from the tag position.
                symbol.LookupParameter("isVerticalLayout")?.Set(options.TagCreationOptions.TagPosition.IsVerticalLayout() ? 1 : 0);
                symbol.LookupParameter(LocalizedStrings.WidthParameterName())?.Set(options.Thumbnail.Width);
                symbol.LookupParameter(LocalizedStrings.HeightParameterName())?.Set(options.Thumbnail.Height);
                // Row height and column width include the gap, so a Height of 1.0 and a Gap of 0.5
                // in internal units give 1.5.
                symbol.LookupParameter(LocalizedStrings.HeightGapParameterName())?.Set(options.Thumbnail.Height + options.Thumbnail.Gap);
                symbol.LookupParameter(LocalizedStrings.WidthGapParameterName())?.Set(options.Thumbnail.Width + options.Thumbnail.Gap);
                // Materials go to parameters named Material 1, Material 2 and so on by list index.
                // With no ?. here, the type must define one such parameter for each entry.
                for (int i = 0; i < options.ThumbnailMaterials.Count; i++)
                    symbol.LookupParameter(string.Format("Material {0}", i + 1)).Set(options.ThumbnailMaterials[i]);
                trans.Commit();
            }
        }

        private System.Collections.Generic.IList<ElementId> GetTags(Element legendComponent)
        {
            var document = legendComponent.Document;
            // Returns the ids of the component's dependent elements that pass the tags filter,
            // ready for deletion.
            return legendComponent.GetDependentElements(_modelQueryFactory.CreateTagsFilter()).Select(document.GetElement).Select(_ => _.Id).ToList();
        }
    }
}
