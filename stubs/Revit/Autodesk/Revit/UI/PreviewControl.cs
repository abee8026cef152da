// Stand-in for the host (Revit API): the control that previews a view of a document.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public class PreviewControl : System.Windows.Controls.UserControl, System.IDisposable
    {
        public PreviewControl(Document document, ElementId viewId)
        {
            Document = document;
            ViewId = viewId;
        }

        public void Dispose()
        {
        }

        /// <summary>Stand-in only: the document whose view is shown.</summary>
        public Document Document { get; }

        public ElementId ViewId { get; }
    }
}
