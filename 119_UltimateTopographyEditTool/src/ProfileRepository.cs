using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Each call reads or writes the elevation settings stored on the given document through a fresh
/// ApplicationIdentity.
/// </summary>
internal sealed class ProfileRepository : IToolDataStore
{
	public ElevationSettings2 GetToolData(Document document)
	{
		return new ApplicationIdentity().GetElevationSettings(document);
	}
	public void SetToolData(Document document, ElevationSettings2 settings)
	{
		new ApplicationIdentity().SetElevationSettings(document, settings);
	}
}
