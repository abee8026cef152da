/*
 * Places a legend component by copying one that already exists in the document into the target
 * legend view. It then points the copy at the requested family symbol, all within one transaction
 * from the transaction factory.
 */
using System.Linq;
using Autodesk.Revit.DB;
using RevitLegendGenerator.Entities.Transactions;

namespace RevitLegendGenerator.Entities.LegendComponents
{
    public class LegendComponentFromExisting : ILegendComponent
    {
        private readonly View _legendView;
        private readonly ElementId _symbolId;
        private readonly Element _sourceComponent;
        private readonly ITransactionFactory _transactionFactory;

        public LegendComponentFromExisting(View legendView, ElementId symbolId, Element sourceComponent, ITransactionFactory transactionFactory)
        {
            _legendView = legendView;
            _symbolId = symbolId;
            _sourceComponent = sourceComponent;
            _transactionFactory = transactionFactory;
        }

        #region Implementation of ILegendComponent

        public Element CreateComponent()
        {
            using (var trans = _transactionFactory.StartTransaction(_legendView.Document, "Создание компонента из существующего", false))
            {
                var component = CopyComponent();
                // Setting LEGEND_COMPONENT changes which type the copied component shows.
                component.get_Parameter(BuiltInParameter.LEGEND_COMPONENT).Set(_symbolId);
                trans.Commit();
                return component;
            }
        }

        #endregion

        private Element CopyComponent()
        {
            var document = _legendView.Document;
            var sourceView = (View)document.GetElement(_sourceComponent.OwnerViewId);
            var transform = Transform.CreateTranslation(GetCenter());
            // First takes the first id that CopyElements returns; only one element is passed in.
            var elementId = ElementTransformUtils.CopyElements(sourceView, new[] { _sourceComponent.Id }, _legendView, transform, new CopyPasteOptions()).First();
            return document.GetElement(elementId);
        }

        /// <summary>
        /// The copy is shifted by the negated centre of the source's bounding box. For Min (0,0,0)
        /// and Max (4,2,0), the centre is (2,1,0) and the translation is (-2,-1,0).
        /// </summary>
        private XYZ GetCenter()
        {
            var boundingBoxXYZ = _sourceComponent.get_BoundingBox(null);
            return -0.5 * (boundingBoxXYZ.Min + boundingBoxXYZ.Max);
        }
    }
}
