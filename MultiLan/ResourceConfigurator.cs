using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MultiLan
{
	// The maker's shared resources: the windows' icon and the product's title.
	public static class ResourceConfigurator
	{
		public static ImageSource Icon => Imaging.CreateBitmapSourceFromHIcon(WinIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

		public static string Title => "EnvLoader";

		public static Icon WinIcon => SystemIcons.Application;
	}
}
