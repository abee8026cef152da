using System.Linq;
using System.Windows;
using Autodesk.Revit.UI;
using Cursor = System.Windows.Forms.Cursor;

namespace EnvironmentTextBox
{
    /// <summary>
    /// Where the cursor stands, in screen pixels, against the text box's window and the host's drawing area.
    /// </summary>
    public static class WindowHandler
    {
        /// <summary>Pixels around the window that still count as the window.</summary>
        private const int BufferZone = 30;

        public static bool CheckIfCursorOutsideBufferZone(FrameworkElement rootElement)
        {
            if (rootElement == null || PresentationSource.FromVisual(rootElement) == null)
                return true;
            Point topLeft = rootElement.PointToScreen(new Point(0, 0));
            Point bottomRight = rootElement.PointToScreen(new Point(rootElement.ActualWidth, rootElement.ActualHeight));
            var window = new System.Drawing.Rectangle((int)topLeft.X, (int)topLeft.Y,
                (int)(bottomRight.X - topLeft.X), (int)(bottomRight.Y - topLeft.Y));
            window.Inflate(BufferZone, BufferZone);
            return !window.Contains(Cursor.Position);
        }

        public static bool CheckIfCursorInTheDrawingArea(UIApplication uiapp)
        {
            System.Drawing.Point cursor = Cursor.Position;
            return uiapp.ActiveUIDocument != null && uiapp.ActiveUIDocument.GetOpenUIViews()
                .Select(view => view.GetWindowRectangle())
                .Any(r => cursor.X >= r.Left && cursor.X < r.Right && cursor.Y >= r.Top && cursor.Y < r.Bottom);
        }
    }
}
