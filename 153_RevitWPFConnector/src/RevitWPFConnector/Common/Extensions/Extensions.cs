using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Media3D;
using Autodesk.Revit.DB;
using SharpDX;
using Point = System.Windows.Point;
using Rectangle = Autodesk.Revit.DB.Rectangle;

namespace RevitWPFConnector.Common.Extensions
{
    /// <summary>
    /// The library's conversions between the host's model and screen values and the preview's. The preview swaps X and
    /// Y (as ViewportFitter builds its camera): a model point (X, Y, Z) is the preview point (Y, X, Z), and back.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Width, in device pixels, of the frame (shadow and border) round a view's window rectangle.
        /// </summary>
        public const int ViewFrameThickness = 1;

        private const int GWL_EXSTYLE = -20;

        private const int WS_EX_TRANSPARENT = 0x00000020;

        public static double CalculateDistance(this Point first, Point second)
        {
            var dx = second.X - first.X;
            var dy = second.Y - first.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public static List<Vector3> DistinctXY(this IEnumerable<Vector3> points, int digits)
        {
            // The first of the points that share X and Y at the given digits is kept.
            return points.GroupBy(p => (Math.Round(p.X, digits), Math.Round(p.Y, digits))).Select(g => g.First()).ToList();
        }

        public static Vector3 Flat(this Vector3 point, float z)
        {
            return new Vector3(point.X, point.Y, z);
        }

        public static XYZ Flat(this XYZ point, double z)
        {
            return new XYZ(point.X, point.Y, z);
        }

        public static System.Drawing.Point GetCenter(this Rectangle rectangle)
        {
            return new System.Drawing.Point((rectangle.Left + rectangle.Right) / 2, (rectangle.Top + rectangle.Bottom) / 2);
        }

        /// <summary>
        /// The eight corners of the box, through its transform when transformed is true.
        /// </summary>
        public static IEnumerable<XYZ> GetPoints(this BoundingBoxXYZ box, bool transformed)
        {
            var points = new List<XYZ>();
            foreach (var z in new[] { box.Min.Z, box.Max.Z })
            {
                points.Add(new XYZ(box.Min.X, box.Min.Y, z));
                points.Add(new XYZ(box.Max.X, box.Min.Y, z));
                points.Add(new XYZ(box.Max.X, box.Max.Y, z));
                points.Add(new XYZ(box.Min.X, box.Max.Y, z));
            }

            return transformed && box.Transform != null ? points.Select(p => box.Transform.OfPoint(p)).ToList() : points;
        }

        public static bool IsInsideRectangle(this Rect rectangle, Point point)
        {
            return point.X >= rectangle.Left && point.X <= rectangle.Right && point.Y >= rectangle.Top && point.Y <= rectangle.Bottom;
        }

        /// <summary>
        /// The rectangle shrunk so that a box of the given size centred on any point inside it lies inside the original.
        /// </summary>
        public static Rect SetOffsetInside(this Rect rectangle, double width, double height)
        {
            var newWidth = Math.Max(0, rectangle.Width - width);
            var newHeight = Math.Max(0, rectangle.Height - height);
            return new Rect(rectangle.Left + width / 2, rectangle.Top + height / 2, newWidth, newHeight);
        }

        /// <summary>
        /// The rectangle grown by the offsets on every side.
        /// </summary>
        public static Rect SetOffsetOutside(this Rect rectangle, double x, double y)
        {
            return new Rect(rectangle.Left - x, rectangle.Top - y, rectangle.Width + 2 * x, rectangle.Height + 2 * y);
        }

        public static void SetWS_EX_Transparent(this Window window, bool isTransparent)
        {
            var handle = new WindowInteropHelper(window).Handle;
            if (handle == IntPtr.Zero) return;
            var style = GetWindowLong(handle, GWL_EXSTYLE);
            style = isTransparent ? style | WS_EX_TRANSPARENT : style & ~WS_EX_TRANSPARENT;
            SetWindowLong(handle, GWL_EXSTYLE, style);
        }

        public static System.Drawing.Color ToDrawingColor(this Color4 color)
        {
            return System.Drawing.Color.FromArgb((int)(color.Alpha * 255), (int)(color.Red * 255), (int)(color.Green * 255), (int)(color.Blue * 255));
        }

        /// <summary>
        /// A screen point in device pixels as a point in the windows' units (divided by the display scale).
        /// </summary>
        public static Point ToPoint(this System.Drawing.Point point, double scale)
        {
            return new Point(point.X / scale, point.Y / scale);
        }

        public static Point3D ToPoint3D(this XYZ point)
        {
            return new Point3D(point.Y, point.X, point.Z);
        }

        /// <summary>
        /// A view's window rectangle (device pixels) in the windows' units; without its frame when withFrame is false.
        /// </summary>
        public static Rect ToRect(this Rectangle rectangle, bool withFrame)
        {
            var frame = withFrame ? 0 : ViewFrameThickness;
            var scale = ViewportFitter.BaseScale;
            var left = (rectangle.Left + frame) / scale;
            var top = (rectangle.Top + frame) / scale;
            var right = (rectangle.Right - frame) / scale;
            var bottom = (rectangle.Bottom - frame) / scale;
            return new Rect(left, top, Math.Max(0, right - left), Math.Max(0, bottom - top));
        }

        public static Vector3 ToVector3(this XYZ point)
        {
            return new Vector3((float)point.Y, (float)point.X, (float)point.Z);
        }

        public static XYZ ToXYZ(this Vector3 point)
        {
            return new XYZ(point.Y, point.X, point.Z);
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr handle, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr handle, int index, int value);
    }
}
