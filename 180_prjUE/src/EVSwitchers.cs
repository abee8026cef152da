using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace prjUE
{
    /// <summary>
    /// Shows the existing elements in a view for the time of a ground search, inside a
    /// sub-transaction that is rolled back afterwards, so the view is left as it was.
    /// </summary>
    public class EVSwitchers
    {
        private readonly List<ElementId> elementIds;
        private readonly View view;
        private SubTransaction subTransaction;

        public EVSwitchers(List<ElementId> existingElementIds, View view3D)
        {
            elementIds = existingElementIds;
            view = view3D;
        }

        /// <summary>Unhides the elements that the view hides.</summary>
        public void VisibleOnn()
        {
            subTransaction = new SubTransaction(view.Document);
            subTransaction.Start();
            List<ElementId> hidden = elementIds.Where(id => view.Document.GetElement(id)?.IsHidden(view) == true).ToList();
            if (hidden.Any())
                view.UnhideElements(hidden);
            view.Document.Regenerate();
        }

        /// <summary>Rolls the unhiding back.</summary>
        public void VisibleOffWithRollbackSubTransaction()
        {
            if (subTransaction != null && subTransaction.GetStatus() == TransactionStatus.Started)
                subTransaction.RollBack();
        }
    }
}
