using System.Drawing;

namespace MultiLan
{
	// The maker's shared resources: the windows' icon and the product's title.
	public static class ResourceConfigurator
	{
		public static string Title => "EnvLoader";

		public static Icon WinIcon => SystemIcons.Application;
	}
}
