// Stand-in for the host (Revit API): an open view window.
using System.Collections.Generic;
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

        public IList<XYZ> GetZoomCorners() => new List<XYZ> { ZoomCorner1, ZoomCorner2 };

        public ElementId ViewId { get; }

        /// <summary>Stand-in only: where the view's window stands on the screen.</summary>
        public Rectangle WindowRectangle { get; set; } = new Rectangle(300, 200, 1900, 1000);

        public void ZoomAndCenterRectangle(XYZ viewCorner1, XYZ viewCorner2)
        {
            ZoomCorner1 = viewCorner1;
            ZoomCorner2 = viewCorner2;
        }

        /// <summary>Stand-in only: the model corners the window shows.</summary>
        public XYZ ZoomCorner1 { get; private set; } = new XYZ(-50, -50, 0);

        /// <summary>Stand-in only: the model corners the window shows.</summary>
        public XYZ ZoomCorner2 { get; private set; } = new XYZ(50, 50, 0);
    }
}
