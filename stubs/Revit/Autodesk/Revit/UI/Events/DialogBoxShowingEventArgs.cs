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

        /// <summary>The result the add-in answered the dialog with (null: the dialog is shown as usual).</summary>
        public int? OverriddenResult { get; private set; }

        /// <summary>Answers the dialog with the result code instead of showing it.</summary>
        public bool OverrideResult(int resultCode)
        {
            OverriddenResult = resultCode;
            return true;
        }
    }
}
