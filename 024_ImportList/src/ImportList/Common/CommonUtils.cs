/*
 * Returns the running Revit application's version number, read straight from its VersionNumber
 * property.
 */
using Autodesk.Revit.ApplicationServices;

namespace ImportList.Common
{
	public static class CommonUtils
	{
		public static string GetCurrentRevitVersion(Application application)
		{
			string version = application.VersionNumber;
			return version;
		}
	}
}
