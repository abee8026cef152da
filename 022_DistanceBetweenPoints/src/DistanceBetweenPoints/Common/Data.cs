/*
 * Static state shared across the tool: the family file and names, the line style, the mode, and
 * the cancel flag read by the updater.
 */
using Autodesk.Revit.UI;
using DistanceBetweenPoints.Common.MultilangManagerNS;

namespace DistanceBetweenPoints.Common;

public static class Data
{
	public static string FamilyFilePath;

	public static string FamilyName;

	public static string FamilySymbolName;

	public static string LineStyleName = "Широкие";

	public static Mode Mode;

	public static bool IsCancelledByUser;

	public static string UpdaterGUID => "3a396032-f42e-43c9-8ae8-8375fe250e2c";

	public static string WindowMainLabel => Localizer.Translate2(MultiLangKey.CaptionMeasurementBetweenTwoPoints);

	/// <summary>
	/// Must run before FamilyFilePath is used, because storing the version sets the family name
	/// that the path extraction reads. The symbol name is set to the family name as well.
	/// </summary>
	public static void SetFamilyData(UIApplication app)
	{
		EmbeddedFamilyExtractor.StoreRevitVersion(app.Application.VersionNumber);
		FamilyFilePath = EmbeddedFamilyExtractor.GetFamilyFilePath();
		FamilyName = EmbeddedFamilyExtractor.GetFamilyName();
		FamilySymbolName = EmbeddedFamilyExtractor.GetFamilyName();
	}
}
