/*
 * Builds a draggable handle for a 3D scene. A 24×24 bitmap is drawn with an upward and a downward
 * triangle over a faint square, encoded as PNG, and turned into a billboard centred at the given
 * position. That billboard becomes the geometry of a DraggableBillboardTextModel3D limited to one
 * drag axis. The constructor order matters: the billboard image and DragAxis must both be set
 * before CreateHandle reads them. GetShapeElements wraps the handle in a group for the scene.
 */
using Autodesk.Revit.UI;
using NordeZa.InterfaceTools;
using RevitWPFConnector.Common.Data;
using RevitWPFConnector.Model.Common.Templates;
using HelixToolkit.Wpf.SharpDX;
using Media3D = System.Windows.Media.Media3D;
using SharpDX;
using System;
using RevitWPFConnector.IntermediateModel.UI.Windows;
using System.Windows.Media.Media3D;
using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.IO;
using System.Drawing.Imaging;
using Image = System.Drawing.Image;
using Color = System.Drawing.Color;
using RevitWPFConnector.Model.Common;
using RevitWPFConnector.Common.Extensions;

namespace RevitWPFConnector.Model.Common
{
    public class HandleArrow : RevitWPFConnectorShape
    {
        #region Props

        public DraggableBillboardTextModel3D Handle;
        private BillboardSingleImage3D BillboardSingleImage;
        private HandleArrowOptions HandleArrowOptions; 
        /// <summary>
        /// Default value only; the constructor always replaces it with the axis it is given.
        /// </summary>
        private DragAxis DragAxis = DragAxis.Z;

        #endregion

        #region Constructors

        public HandleArrow(Vector3 position, DragAxis dragAxis, HandleArrowOptions options = null)
        {
            // With null options, the default pen and brushes from HandleArrowOptions are used.
            HandleArrowOptions = options ?? new HandleArrowOptions();
            BillboardSingleImage = CreateHandleBillboardSingleImage(HandleArrowOptions.LinePen, HandleArrowOptions.FillBrush, position);
            DragAxis = dragAxis;
            Handle = CreateHandle(position);
        }

        #endregion

        #region Methods

        public override GroupModel3D GetShapeElements()
        {
            // Each call builds a new group that holds the same Handle instance.
            var model = new GroupModel3D();
            model.Children.Add(Handle);

            return model;
        }

        private DraggableBillboardTextModel3D CreateHandle(Vector3 v)
        {
            // FixedSize keeps the billboard the same size on screen at any zoom level.
            var handle = new DraggableBillboardTextModel3D()
            {
                FixedSize = true,
                Geometry = BillboardSingleImage,
                IsHitTestVisible = true
            };

            // Exactly one drag flag is enabled for the X, Y or Z axis; any other enum value leaves
            // the handle's own defaults unchanged.
            if (DragAxis.Equals(DragAxis.X))
            {
                handle.DragX = true;
                handle.DragY = false;
                handle.DragZ = false;
            }
            else if (DragAxis.Equals(DragAxis.Y))
            {
                handle.DragX = false;
                handle.DragY = true;
                handle.DragZ = false;
            }
            else if (DragAxis.Equals(DragAxis.Z))
            {
                handle.DragX = false;
                handle.DragY = false;
                handle.DragZ = true;
            }

            return handle;
        }

        private BillboardSingleImage3D CreateHandleBillboardSingleImage(System.Drawing.Pen linePen, Brush fillbrush, Vector3 centerPoint)
        {
            // rs is the bitmap side (24), s the triangle width (8), t the triangle height (8), and
            // g the gap between the triangles (4). margin = 4 is half a width, and k = (8*2+4)/2 =
            // 10 is half the height of the pair.
            int rs = 24;
            int s = 8;
            int t = 8;
            int margin = s / 2;
            int k = (t * 2 + 4) / 2;
            int g = 4;

            Bitmap bmp = new Bitmap(rs, rs);

            var points = new List<PointF>()
            {
                new PointF(0,0),
                new PointF(bmp.Width,0),
                new PointF(bmp.Width,bmp.Height),
                new PointF(0, bmp.Height)
            }.ToArray();

            var cp = new System.Drawing.Point(bmp.Width / 2, bmp.Height / 2);
            // With the centre at (12,12), gx = 8 and gy = 2, so the pair spans x 8..16 and y
            // 2..22, centred in the bitmap.
            int gx = cp.X - margin;
            int gy = cp.Y - k;

            // Upward triangle: base from (8,10) to (16,10), apex at (12,2).
            var al1 = new List<PointF>()
            {
                new PointF(gx, gy + t),
                new PointF(gx + s, gy + t),
                new PointF(gx + s / 2, gy)
            }.ToArray();

            // Downward triangle: base from (8,14) to (16,14), apex at (12,22); this leaves a
            // 4-pixel gap below the upper triangle.
            var wq1 = new List<PointF>()
            {
                new PointF(gx, gy + t + g),
                new PointF(gx + s, gy + t + g),
                new PointF(gx + s / 2, gy + t * 2 + g)
            }.ToArray();
            
            using (Graphics graph = Graphics.FromImage(bmp))
            {
                graph.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graph.PixelOffsetMode = PixelOffsetMode.HighQuality;
                graph.SmoothingMode = SmoothingMode.HighQuality;
                graph.CompositingQuality = CompositingQuality.HighQuality;

                // The bitmap is cleared to transparent, then covered with a faint white square at
                // alpha 30, then both triangles are filled and outlined.
                graph.Clear(Color.Transparent);

                graph.FillPolygon(HandleArrowOptions.TransparentBrush, points);
                graph.FillPolygon(fillbrush, al1);
                graph.FillPolygon(fillbrush, wq1);
                graph.DrawPolygon(linePen, al1);
                graph.DrawPolygon(linePen, wq1);
            }

            var stream = new MemoryStream();
            bmp.Save(stream, ImageFormat.Png);
            // The stream is rewound so the billboard reads the PNG from its first byte.
            stream.Position = 0;

            var billboardSingleImage = new BillboardSingleImage3D(stream)
            {
                Center = centerPoint,
            };

            return billboardSingleImage;
        }

        #endregion
    }

    public class HandleArrowOptions
    {
        /// <summary>
        /// Default look: a black 1.5-pixel outline, a blue fill, and a nearly transparent white
        /// backing.
        /// </summary>
        public System.Drawing.Pen LinePen = new System.Drawing.Pen(Color.Black, 1.5f);
        public System.Drawing.Brush FillBrush = new System.Drawing.SolidBrush(Color.FromArgb(96, 133, 214));
        public System.Drawing.Brush TransparentBrush = new System.Drawing.SolidBrush(Color.FromArgb(30, 255, 255, 255));
    }

}
