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
            UIView = new UIView(viewId);
        }

        public void Dispose()
        {
        }

        public UIView UIView { get; }

        public ElementId ViewId => UIView.ViewId;
    }
}
