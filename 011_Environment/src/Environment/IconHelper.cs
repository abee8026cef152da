/*
 * Converts a WPF BitmapImage into a 16x16 GDI+ Icon. It encodes the image to PNG in memory,
 * reloads it as a System.Drawing bitmap, and builds the icon from a scaled copy.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Environment
{
	public static class IconHelper
	{
		[DllImport("user32.dll", EntryPoint = "DestroyIcon", SetLastError = true)]
		private static extern bool DestroyIcon(IntPtr handle);

		public static System.Drawing.Icon ConvertBitmapImageToIcon(BitmapImage bmpImage)
		{
			System.Drawing.Icon result;
			// Null input returns null instead of throwing.
			if (bmpImage == null)
			{
				result = null;
			}
			else
			{
				BitmapEncoder bitmapEncoder = new PngBitmapEncoder();
				bitmapEncoder.Frames.Add(BitmapFrame.Create(bmpImage));
				System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
				try
				{
					bitmapEncoder.Save(memoryStream);
					System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(memoryStream);
					try
					{
						// Any source size is stretched to 16 by 16, so a non-square image loses
						// its aspect ratio.
						Bitmap bitmap2 = new Bitmap(bitmap, new System.Drawing.Size(16, 16));
						IntPtr hIcon = bitmap2.GetHicon();
						// The icon is cloned before DestroyIcon frees the handle from GetHicon, so
						// the returned icon does not depend on that freed handle.
						Icon downloadIcon = (Icon)Icon.FromHandle(hIcon).Clone();
						DestroyIcon(hIcon);
						result = downloadIcon;
					}
					finally
					{
						if (bitmap != null)
						{
							bitmap.Dispose();
						}
					}
				}
				finally
				{
					if (memoryStream != null)
					{
						((IDisposable)memoryStream).Dispose();
					}
				}
			}
			return result;
		}
	}
}
