// Stand-in for the host (Revit API): an add-in's binding to a host command; the stand-in raises its events when asked.
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public class AddInCommandBinding
    {
        public AddInCommandBinding(RevitCommandId revitCommandId)
        {
            RevitCommandId = revitCommandId;
        }

        public event EventHandler<BeforeExecutedEventArgs> BeforeExecuted;

        /// <summary>Stand-in only: the host is about to run the command in the document.</summary>
        public void RaiseBeforeExecuted(Document document) => BeforeExecuted?.Invoke(this, new BeforeExecutedEventArgs(document, RevitCommandId));

        public RevitCommandId RevitCommandId { get; }
    }
}
