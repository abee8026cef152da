// Stand-in for the host (Revit API): a control that shows a view of a document inside a window (it draws nothing here).
using System;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public class PreviewControl : System.Windows.Controls.UserControl, IDisposable
    {
        public PreviewControl(Document dbDocument, ElementId viewId)
        {
            UIView = new UIView(viewId);
        }

        public void Dispose() { }

        public UIView UIView { get; }
    }
}
