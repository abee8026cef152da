using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PlantingFamilyManager.Common
{
	public static class WPFElementExtensions
	{
		/// <summary>
		/// Renders at 96 DPI, so one pixel matches one device-independent unit. ActualWidth and
		/// ActualHeight are truncated to int. The canvas must already have been laid out, otherwise
		/// its size is zero.
		/// </summary>
		public static ImageSource ToImageSource(this System.Windows.Controls.Canvas canvas)
		{
			// Create a render bitmap and push the surface to it
			RenderTargetBitmap renderBitmap = new RenderTargetBitmap((int) canvas.ActualWidth, (int) canvas.ActualHeight, 96d, 96d, PixelFormats.Pbgra32);
			renderBitmap.Render(canvas);

			// Return the render bitmap
			return renderBitmap;
		}
	}
}
