using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Drawing;
using CurveDrawerNS.Misc;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Builds one bitmap per BitmapType value; Export() must run before Export(BitmapType), which
/// throws if the dictionary is not filled.
/// </summary>
sealed class CircleBitmapCache : IBitmapExporter
{
    Dictionary<BitmapType, Bitmap> _bitmaps;

    readonly Brush _blue = Brushes.LightBlue, _magenta = Brushes.Blue;
    readonly Pen _blackEdges = Pens.Black, _blueEdges = Pens.LightBlue, _magentaEdges = Pens.Blue;


    public CircleBitmapCache() { }

    public void Export() => _bitmaps = GetAllBitmaps();

    Dictionary<BitmapType, Bitmap> GetAllBitmaps()
    {
        // Every enum value must have a case in BitmapDefinition, or building the whole dictionary
        // throws.
        var result = Enum
            .GetValues(typeof(BitmapType))
            .Cast<BitmapType>()
            .ToDictionary(x => x, CreateBitmap);

        return result;
    }

    Bitmap BitmapDefinition(BitmapType x)
    {
        if (x == BitmapType.PaleCircle) return PaleCircle();
        if (x == BitmapType.BrightCircle) return BrightCircle();
        if (x == BitmapType.EmptyCircle) return EmptyCircle();
        if (x == BitmapType.BrightEmptyCircle) return BrightEmptyCircle();

        throw new ArgumentOutOfRangeException(nameof(x), x, null);
    }


    private Bitmap BrightEmptyCircle()
    {
        // Empty circles are drawn larger (7) than filled ones (5) and only have an outline.
        var x = CreateBitmapCircle(_magentaEdges, null, 7, 2);

        return x;
    }

    private Bitmap EmptyCircle()
    {
        var x = CreateBitmapCircle(_blueEdges, null, 7, 3);

        return x;
    }

    private Bitmap BrightCircle()
    {
        var x = CreateBitmapCircle(_blackEdges, _magenta, 5, 1);

        return x;
    }

    private Bitmap PaleCircle()
    {
        var x = CreateBitmapCircle(_blackEdges, _blue, 5, 1);

        return x;
    }


    /// <summary>
    /// Создание растрового изображения в памяти.
    /// Проверка размеров.
    /// Установка режима функций.
    /// Создание прямоугольника на растровом изображении, чтобы вывести круг.
    /// Круг  определяются 2 цветовыми параметрами - именно поэтому функция принимает несколько аргументов. Эти 2 цвета - цвет периметра,
    /// и цвет заливки.
    /// </summary>
    /// <param name="edgesColor">Режим выведения контура</param>
    /// <param name="fillingColor">Режим заливки, при его наличии</param>
    /// <param name="circleWidth">Ширина круга</param>
    /// <param name="edgeLineWidth">Ширина контура круга</param>

    private Bitmap CreateBitmapCircle(Pen edgesColor, Brush fillingColor, int circleWidth, int edgeLineWidth)
    {
        // A width below 1 gives a null bitmap; Export(BitmapType) then returns null for that type.
        if (circleWidth < 1)
            return null;

        var myPen = new Pen(edgesColor.Color); //Рамка
        myPen.Width = edgeLineWidth; // Толщина контура

        // The image side is four times circleWidth, e.g. 5 gives 20 px, leaving room around the
        // ellipse for the outline.
        int bitmapWidth = circleWidth * 4; //параметр чувствителен к округлениям в меньшую сторону, по этому умножается на 4 и ставится уже в качестве размера изображения.

        var image = new Bitmap(bitmapWidth, bitmapWidth);

        using (var graf = Graphics.FromImage(image))
        {
            graf.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graf.PixelOffsetMode = PixelOffsetMode.HighQuality;
            graf.SmoothingMode = SmoothingMode.HighQuality;
            graf.CompositingQuality = CompositingQuality.HighQuality;

            graf.Clear(System.Drawing.Color.Transparent);
            if (fillingColor is not null)
                graf.FillEllipse(fillingColor, (int)(0.5 * bitmapWidth) - circleWidth, (int)(0.5 * bitmapWidth) - circleWidth, 2 * circleWidth, 2 * circleWidth);
            graf.DrawEllipse(myPen, (int)(0.5 * bitmapWidth) - circleWidth, (int)(0.5 * bitmapWidth) - circleWidth, 2 * circleWidth, 2 * circleWidth);

        }

        return image;
    }


    public MemoryStream Export(BitmapType x)
    {
        var bitmap = _bitmaps[x];
        // A null entry comes from a width below 1 in CreateBitmapCircle.
        if (bitmap is null) return null;

        var memoryStream = new MemoryStream();

        bitmap.Save(memoryStream, ImageFormat.Png);
        // Rewound so the caller reads the PNG from the start.
        memoryStream.Position = 0;

        return memoryStream;
    }

    Bitmap CreateBitmap(BitmapType x)
        => BitmapDefinition(x);
}
