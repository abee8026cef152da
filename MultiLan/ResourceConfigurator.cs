using System.Drawing;

namespace MultiLan
{
	// The maker's shared resources: the windows' icon.
	public static class ResourceConfigurator
	{
		public static Icon WinIcon => SystemIcons.Application;
	}
}
