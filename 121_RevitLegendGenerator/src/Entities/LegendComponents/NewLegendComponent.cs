/*
 * Places a legend component when the target document has none to copy. It opens a legend project
 * embedded in the add-in, copies its first legend component into the target legend view and closes
 * the source. It then retargets the copy to the requested symbol and deletes the family that the
 * copy brought along. Copying and retargeting happen inside one transaction on the target
 * document.
 */
using System.Linq;
using Autodesk.Revit.DB;
using RevitLegendGenerator.Entities.Embedded;
using RevitLegendGenerator.Entities.Query;
using RevitLegendGenerator.Entities.Transactions;

namespace RevitLegendGenerator.Entities.LegendComponents
{
    public class NewLegendComponent : ILegendComponent
    {
        private readonly View _legendView;
        private readonly ElementId _symbolId;
        private readonly ITransactionFactory _transactionFactory;
        private readonly IRevitResourcesFactory _resourcesFactory;
        private readonly IModelQueryFactory _modelQueryFactory;

        public NewLegendComponent(View legendView, ElementId symbolId, IRevitResourcesFactory resourcesFactory,
                                  IModelQueryFactory modelQueryFactory, ITransactionFactory transactionFactory)
        {
            _legendView = legendView;
            _symbolId = symbolId;
            _transactionFactory = transactionFactory;
            _resourcesFactory = resourcesFactory;
            _modelQueryFactory = modelQueryFactory;
        }

        #region Implementation of ILegendComponent

        public Element CreateComponent()
        {
            var document = _legendView.Document;
            using (var trans = _transactionFactory.StartTransaction(document, "Создание нового компонента", false))
            {
                var component = CopyComponent();
                var parameter = component.get_Parameter(BuiltInParameter.LEGEND_COMPONENT);
                // The copied component's original type id is read before Set, because afterwards
                // the parameter reports the new symbol.
                var symbolIdEmpy = parameter.AsElementId();
                parameter.Set(_symbolId);
                // Deleting the family removes every type of it that came over with the copy.
                DeleteSymbol(document, symbolIdEmpy);
                trans.Commit();
                return component;
            }
        }

        #endregion

        private Element CopyComponent()
        {
            var document = OpenSource();
            var legend = GetSourceLegend(document);
            var sourceView = (View)document.GetElement(legend.OwnerViewId);
            var copyPasteOptions = new CopyPasteOptions();
            // When copied type names clash with types already in the target, the handler keeps the
            // target's types without showing a dialog.
            copyPasteOptions.SetDuplicateTypeNamesHandler(new SilentDuplicateTypeNamesHandler());
            var transform = Transform.Identity;
            // Single throws unless exactly one id comes back, which matches copying one element.
            var elementId = ElementTransformUtils.CopyElements(sourceView, new[] { legend.Id }, _legendView, transform, copyPasteOptions).Single();
            // The source is closed without saving. The copied id belongs to the target document,
            // so it can still be resolved after closing.
            document.Close(false);
            return _legendView.Document.GetElement(elementId);
        }

        /// <summary>
        /// The project path comes from the resources factory, which rewrites the file to temp on
        /// each call.
        /// </summary>
        private Document OpenSource()
        {
            var legendFamily = _resourcesFactory.GetSourceLegendProject();
            return _legendView.Document.Application.OpenDocumentFile(legendFamily);
        }

        private Element GetSourceLegend(Document document)
        {
            var collector = new FilteredElementCollector(document);
            return collector.WherePasses(_modelQueryFactory.CreateLegendComponentFilter()).FirstElement();
        }

        private static void DeleteSymbol(Document document, ElementId symbolId)
        {
            var family = ((FamilySymbol)document.GetElement(symbolId)).Family;
            document.Delete(family.Id);
        }
    }
}
