// Stand-in for the host (Revit API): the control that previews a view of a document; it draws nothing here.
using System;
using System.Windows.Controls;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public class PreviewControl : UserControl, IDisposable
    {
        public PreviewControl(Document document, ElementId viewId)
        {
            Document = document;
            ViewId = viewId;
            UIView = new UIView(viewId);
        }

        public void Dispose()
        {
        }

        /// <summary>Stand-in only: the document whose view is shown.</summary>
        public Document Document { get; }

        public UIView UIView { get; }

        public ElementId ViewId { get; }
    }
}
