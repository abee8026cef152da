// Stand-in for the host (Revit API): tells that the host is about to show one of its dialogs, named by its id.
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.UI.Events
{
    public class DialogBoxShowingEventArgs : RevitAPIEventArgs
    {
        public DialogBoxShowingEventArgs(string dialogId)
        {
            DialogId = dialogId;
        }

        public string DialogId { get; }
    }
}
