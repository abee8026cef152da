// Stand-in for the host (Revit API): a bound host command is about to run.
using System;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Events
{
    public class BeforeExecutedEventArgs : EventArgs
    {
        public BeforeExecutedEventArgs(Document activeDocument, RevitCommandId commandId)
        {
            ActiveDocument = activeDocument;
            CommandId = commandId;
        }

        public Document ActiveDocument { get; }

        public RevitCommandId CommandId { get; }
    }
}
