/*
 * Implements IImageSource over bitmaps keyed by CircleStyle, using fixed stock brushes and pens
 * (light blue and blue fills; black, light blue and blue outlines). BitmapCache holds a shared
 * instance and a CircleStyle-to-CircleStyle delegate slot.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

internal sealed class CurveBitmapRenderer : IImageSource
{
	private Dictionary<CircleStyle, Bitmap> bitmaps;

	private readonly Brush fillBrush = Brushes.LightBlue;

	private readonly Brush activeBrush = Brushes.Blue;

	private readonly Pen outlinePen = Pens.Black;

	private readonly Pen lightPen = Pens.LightBlue;

	private readonly Pen activePen = Pens.Blue;

	[Serializable]
	private sealed class BitmapCache
	{
		public static readonly BitmapCache Instance = new BitmapCache();

		public static Func<CircleStyle, CircleStyle> Transform;
	}
}
