/*
 * Immutable bundle for a selection prompt: its message, the ISelectionFilter to apply and whether
 * picking in linked models is needed, all fixed by the constructor.
 */
using Autodesk.Revit.UI.Selection;

namespace DorleLin.Common
{
    public class SelectionArgs
    {
        public SelectionArgs(
            string message,
            ISelectionFilter filter,
            bool isSelectionInLinkNeeded )
        {
            Message = message;
            Filter = filter;
            IsSelectionInLinkNeeded = isSelectionInLinkNeeded;
        }

        public string Message { get; private set; }
        public ISelectionFilter Filter { get; private set; }
        public bool IsSelectionInLinkNeeded { get; private set; }
    }
}
