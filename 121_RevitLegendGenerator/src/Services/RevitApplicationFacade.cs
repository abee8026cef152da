using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitLegendGenerator.Entities.ExtensibleStorage;
using RevitLegendGenerator.Entities.LegendComponents;
using RevitLegendGenerator.Entities.LegendFamily;
using RevitLegendGenerator.Entities.Options;
using RevitLegendGenerator.Entities.Query;
using RevitLegendGenerator.Entities.Tags;
using RevitLegendGenerator.Entities.Transactions;
using RevitLegendGenerator.Entities.UI;

namespace RevitLegendGenerator.Services
{
    /// <summary>
    /// The legend generator's entry: builds a legend symbol for the chosen thumbnails, places it as
    /// a legend component, tags its materials and marks it with the element it shows; or brings
    /// every legend component of the document to the given options.
    /// </summary>
    public class RevitApplicationFacade : IApplicationFacade
    {
        private readonly ILegendFamilySymbolFactory _legendFamilySymbolFactory;
        private readonly ILegendComponentFactory _legendComponentFactory;
        private readonly ILegendComponentMaterialTagsFactory _materialTagsFactory;
        private readonly ILegendComponentsUpdater _legendComponentsUpdater;
        private readonly ILegendView _legendView;
        private readonly IIdentityStorage _identityStorage;
        private readonly IModelQueryFactory _modelQueryFactory;
        private readonly ITransactionFactory _transactionFactory;

        public RevitApplicationFacade(
            ILegendFamilySymbolFactory legendFamilySymbolFactory,
            ILegendComponentFactory legendComponentFactory,
            ILegendComponentMaterialTagsFactory materialTagsFactory,
            ILegendComponentsUpdater legendComponentsUpdater,
            ILegendView legendView,
            IIdentityStorage identityStorage,
            IModelQueryFactory modelQueryFactory,
            ITransactionFactory transactionFactory)
        {
            _legendFamilySymbolFactory = legendFamilySymbolFactory;
            _legendComponentFactory = legendComponentFactory;
            _materialTagsFactory = materialTagsFactory;
            _legendComponentsUpdater = legendComponentsUpdater;
            _legendView = legendView;
            _identityStorage = identityStorage;
            _modelQueryFactory = modelQueryFactory;
            _transactionFactory = transactionFactory;
        }

        public ElementId CreateLegend(UIDocument uiDocument, LegendCreationOptions options)
        {
            var document = uiDocument.Document;
            var symbolId = _legendFamilySymbolFactory.CreateRangeFamilySymbol(document, options);
            var component = _legendComponentFactory.Create(options.LegendView, symbolId).CreateComponent();
            using (var transaction = _transactionFactory.StartTransaction(document, "Create legend tags"))
            {
                if (!options.TagCreationOptions.TagSymbolId.Equals(ElementId.InvalidElementId))
                    _materialTagsFactory.TagComponent(component, options.TagCreationOptions);
                _identityStorage.Save(component, options.ConnectedElemId);
                transaction.Commit();
            }
            _legendView.ZoomToLegendComponents(uiDocument, options.LegendView.Id, new List<ElementId> { component.Id });
            return component.Id;
        }

        public void UpdateLegends(UIDocument uiDocument, LegendCreationOptions options)
        {
            var legendComponents = new FilteredElementCollector(uiDocument.Document)
                .WherePasses(_modelQueryFactory.CreateLegendComponentFilter())
                .ToList();
            foreach (var legendComponent in legendComponents)
                _legendComponentsUpdater.UpdateLegendComponent(legendComponent, options);
        }
    }
}
