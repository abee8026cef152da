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

        public IList<XYZ> GetZoomCorners() => new List<XYZ> { ZoomCorners.Item1, ZoomCorners.Item2 };

        /// <summary>Closes the view's window.</summary>
        public void Close() => IsClosed = true;

        /// <summary>Stand-in only: whether the window was closed.</summary>
        public bool IsClosed { get; private set; }

        public bool IsValidObject => !IsClosed;

        public ElementId ViewId { get; }

        /// <summary>Stand-in only: where the view's window stands on the screen.</summary>
        public Rectangle WindowRectangle { get; set; } = new Rectangle(300, 200, 1900, 1000);

        public void ZoomAndCenterRectangle(XYZ viewCorner1, XYZ viewCorner2) => ZoomCorners = (viewCorner1, viewCorner2);

        /// <summary>Stand-in only: counts the zooms to fit (the stand-in draws nothing to fit).</summary>
        public void ZoomToFit() => ZoomToFitCount++;

        /// <summary>Stand-in only: how often the view was zoomed to fit.</summary>
        public int ZoomToFitCount { get; private set; }


        /// <summary>Stand-in only: the model corners that the view's window shows (bottom left, top right).</summary>
        public (XYZ, XYZ) ZoomCorners { get; set; } = (new XYZ(-50, -25, 0), new XYZ(50, 25, 0));
    }
}
