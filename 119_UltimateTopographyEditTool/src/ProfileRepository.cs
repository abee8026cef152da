using Autodesk.Revit.DB;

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
