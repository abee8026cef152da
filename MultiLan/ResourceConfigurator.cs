using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace MultiLan
{
	// The maker's shared resources: the windows' icon and the product's title.
	public static class ResourceConfigurator
	{
		public static BitmapImage Icon
		{
			get
			{
				var stream = new MemoryStream();
				WinIcon.ToBitmap().Save(stream, ImageFormat.Png);
				stream.Position = 0;
				var image = new BitmapImage();
				image.BeginInit();
				image.StreamSource = stream;
				image.CacheOption = BitmapCacheOption.OnLoad;
				image.EndInit();
				return image;
			}
		}

		public static string Title => "EnvLoader";

		public static Icon WinIcon => SystemIcons.Application;
	}
}
