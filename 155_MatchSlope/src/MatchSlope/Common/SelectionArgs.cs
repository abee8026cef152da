/*
 * Immutable bundle of a prompt message, a selection filter and a flag for whether picking must
 * reach into linked models, set once in the constructor.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace MatchSlope.Common
{
    public class SelectionArgs
    {
        public SelectionArgs(string message, ISelectionFilter filter, bool isSelectionInLinkNeeded)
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
