// Stand-in for the host (Revit API): an open view window.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public class UIView
    {
        public UIView(ElementId viewId)
        {
            ViewId = viewId;
        }

        public Rectangle GetWindowRectangle() => WindowRectangle;

        public ElementId ViewId { get; }

        /// <summary>Stand-in only: where the view's window stands on the screen.</summary>
        public Rectangle WindowRectangle { get; set; } = new Rectangle(300, 200, 1900, 1000);
    }
}
