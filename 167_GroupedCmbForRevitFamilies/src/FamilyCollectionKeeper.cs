/*
 * Holds one static list of FamilyToPlace entries, which stays null until something assigns it.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace GroupedCmbForRevitFamilies;

public static class FamilyCollectionKeeper
{
	private static List<FamilyToPlace> families;

	public static List<FamilyToPlace> Families
	{
		get
		{
			return families;
		}
		set
		{
			families = value;
		}
	}
}
