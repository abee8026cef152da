/*
 * Chooses between the two ILegendComponent kinds for a legend view and symbol by looking for an
 * existing legend component in the view's document.
 */
using Autodesk.Revit.DB;
using RevitLegendGenerator.Entities.Embedded;
using RevitLegendGenerator.Entities.Query;
using RevitLegendGenerator.Entities.Transactions;

namespace RevitLegendGenerator.Entities.LegendComponents
{
    public class RevitLegendComponentFactory : ILegendComponentFactory
    {
        private readonly IModelQueryFactory _modelQueryFactory;
        private readonly ITransactionFactory _transactionFactory;
        private readonly IRevitResourcesFactory _resourcesFactory;

        public RevitLegendComponentFactory(IModelQueryFactory modelQueryFactory, ITransactionFactory transactionFactory, IRevitResourcesFactory resourcesFactory)
        {
            _modelQueryFactory = modelQueryFactory;
            _transactionFactory = transactionFactory;
            _resourcesFactory = resourcesFactory;
        }

        #region Implementation of ILegendComponentFactory

        /// <summary>
        /// If the view's document already holds a legend component that passes the query factory's
        /// filter, that one is copied within the document. Otherwise NewLegendComponent opens the
        /// embedded source project. Nothing is created here; the returned object does the work when
        /// CreateComponent is called.
        /// </summary>
        public ILegendComponent Create(View legendView, ElementId symbolId)
        {
            var sourceLegend = GetSourceLegend(legendView.Document);
            if (sourceLegend != null)
                return new LegendComponentFromExisting(legendView, symbolId, sourceLegend, _transactionFactory);
            return new NewLegendComponent(legendView, symbolId, _resourcesFactory, _modelQueryFactory, _transactionFactory);
        }

        #endregion

        private Element GetSourceLegend(Document document)
        {
            var collector = new FilteredElementCollector(document);
            // FirstElement returns null when nothing passes the filter, which sends Create down
            // the new-component path.
            return collector.WherePasses(_modelQueryFactory.CreateLegendComponentFilter()).FirstElement();
        }

    }
}
