// Stand-in for the host (Revit API): raised when the host is about to show one of its own dialogs; DialogId names it.
using System;

namespace Autodesk.Revit.UI.Events
{
    public class DialogBoxShowingEventArgs : EventArgs
    {
        public DialogBoxShowingEventArgs(string dialogId)
        {
            DialogId = dialogId;
        }

        public string DialogId { get; }
    }
}
