using Autodesk.Revit.DB;

internal static class SpecialElementIds
{
	/// <summary>
	/// Builds three distinct negative ElementIds once, the first time the class is touched; all
	/// callers share them.
	/// </summary>
	static SpecialElementIds()
	{
		SpecialElementIds.FirstSpecialId = new ElementId(-100L);
		SpecialElementIds.SecondSpecialId = new ElementId(-200L);
		SpecialElementIds.ThirdSpecialId = new ElementId(-300L);
	}

	public static ElementId FirstSpecialId;

	public static ElementId SecondSpecialId;

	public static ElementId ThirdSpecialId;
}
