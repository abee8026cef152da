/*
 * Builds a draggable Helix handle drawn as two opposed arrowheads that moves along one axis. The
 * constructor paints the arrow bitmap into a billboard at the given position. It then wraps that
 * billboard in a DraggableBillboardTextModel3D whose drag flags follow the chosen axis.
 * GetShapeElements exposes the handle inside a group.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows;
using System.Windows.Media.Media3D;

using HelixToolkit.Wpf.SharpDX;
using RevitWPFConnector.Common.Data;

using SharpDX;

using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Vector3 = SharpDX.Vector3;

namespace RevitWPFConnector.Model.Common;

public class HandleArrowOptions
{
    /// <summary>
    /// The defaults are a 1.5 px black outline, a blue fill, and a white brush at alpha 30 that
    /// tints the whole square behind the arrows.
    /// </summary>
    public System.Drawing.Pen LinePen = new Pen(Color.Black, 1.5f);
    public System.Drawing.Brush FillBrush = new SolidBrush(Color.FromArgb(96, 133, 214));
    public System.Drawing.Brush TransparentBrush = new SolidBrush(Color.FromArgb(30, 255, 255, 255));
}

public class HandleArrow : RevitWPFConnectorShape
{
    public RevitWPFConnector.Model.Common.Templates.DraggableBillboardTextModel3D Handle;

    private BillboardSingleImage3D NodeSphere;
    private HandleArrowOptions Options;
    private DragAxis MoveAxis = DragAxis.Z;
    public HandleArrow(
        Vector3 position, 
        DragAxis dragAxis,
        HandleArrowOptions options = null)
    {
        // Order matters: CreateBillboardMap reads Options, and CreateHandle reads NodeSphere and
        // MoveAxis, so all three must be set before Handle is built.
        Options = options ?? new HandleArrowOptions();
        NodeSphere = CreateBillboardMap(Options.LinePen, Options.FillBrush, position);
        MoveAxis = dragAxis;
        Handle = CreateHandle(position);
    }

    public override GroupModel3D GetShapeElements()
    {
        // A new group is created on each call, and each one holds the same Handle instance.
        GroupModel3D modelGroup = new GroupModel3D();
        modelGroup.Children.Add(Handle);
        return modelGroup;
    }

    private RevitWPFConnector.Model.Common.Templates.DraggableBillboardTextModel3D CreateHandle(Vector3 position)
    {
        RevitWPFConnector.Model.Common.Templates.DraggableBillboardTextModel3D nodeRep = new RevitWPFConnector.Model.Common.Templates.DraggableBillboardTextModel3D()
        {
            FixedSize = true,
            Geometry = NodeSphere,
            IsHitTestVisible = true
        };

        // Only the flag that matches MoveAxis is enabled; for any other DragAxis value the flags
        // keep the template type's defaults.
        if (MoveAxis.Equals(DragAxis.X))
        {
            nodeRep.DragX = true;
            nodeRep.DragY = false;
            nodeRep.DragZ = false;
        }
        else if (MoveAxis.Equals(DragAxis.Y))
        {
            nodeRep.DragX = false;
            nodeRep.DragY = true;
            nodeRep.DragZ = false;
        }
        else if (MoveAxis.Equals(DragAxis.Z))
        {
            nodeRep.DragX = false;
            nodeRep.DragY = false;
            nodeRep.DragZ = true;
        }

        return nodeRep;
    }

    /// <summary>
    /// Создает треугольники для перемещения
    /// </summary>
    private BillboardSingleImage3D CreateBillboardMap(System.Drawing.Pen outlinePen, System.Drawing.Brush fillBrush, Vector3 position)
    {
        // arrowhead
        int width = 8;
        int height = 8;
        int rectHeight = 4;

        Bitmap image = new Bitmap(24, 24);

        PointF[] points = new List<PointF>
        {
            new PointF(0, 0),
            new PointF(image.Width, 0),
            new PointF(image.Width, image.Height),
            new PointF(0, image.Height)

        }.ToArray();

        int centerX = image.Width / 2;
        int centerY = image.Height / 2;

        int arrowheadWidth = width / 2;
        // With width 8, height 8 and rectHeight 4 in a 24 px square, centerX and centerY are 12
        // and arrowheadHeight is (16 + 4) / 2 = 10, so startX = 8 and startY = 2.
        int arrowheadHeight = (height * 2 + rectHeight) / 2;

        int startX = centerX - arrowheadWidth;
        int startY = centerY - arrowheadHeight;

        // The first triangle (8,10), (16,10), (12,2) points up, and the second (8,14), (16,14),
        // (12,22) points down, leaving a 4 px gap between their bases; together they span y 2 to
        // 22.
        var firstarrowHead = new List<PointF>
        {
            new PointF(startX, startY + height),
            new PointF(startX + width, startY + height),
            new PointF(startX + width / 2, startY),
        }.ToArray();

        var secondarrowHead = new List<PointF>
        {
            new PointF(startX, startY + height + rectHeight),
            new PointF(startX + width, startY + height + rectHeight),
            new PointF(startX + width / 2, startY + height * 2 + rectHeight),
        }.ToArray();


        using (Graphics graphics = Graphics.FromImage(image))
        {
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            graphics.CompositingQuality = CompositingQuality.HighQuality;

            // The bitmap is cleared first, then tinted, filled and outlined, so the outlines sit
            // on top of the fills.
            graphics.Clear(Color.Transparent);

            graphics.FillPolygon(Options.TransparentBrush, points);
            graphics.FillPolygon(fillBrush, firstarrowHead);
            graphics.FillPolygon(fillBrush, secondarrowHead);

            graphics.DrawPolygon(outlinePen, firstarrowHead);
            graphics.DrawPolygon(outlinePen, secondarrowHead);
        }

        MemoryStream memoryStream = new MemoryStream();
        image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
        // Rewinds the stream so the billboard reads the PNG from its first byte.
        memoryStream.Position = 0;

        BillboardSingleImage3D imageGeo = new BillboardSingleImage3D(memoryStream)
        {
            Center = position
        };

        return imageGeo;
    }
}
