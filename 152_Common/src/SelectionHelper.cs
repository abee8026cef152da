/*
 * Asks the user in the Revit UI to pick one wall or several walls. Each method returns false when
 * picking throws, which includes the user cancelling the pick.
 */
using System.Linq;

internal static class SelectionHelper
{
	public static System.Boolean PickWall(Autodesk.Revit.DB.Document document, out Autodesk.Revit.DB.Wall wall, Autodesk.Revit.UI.Selection.ISelectionFilter filter, System.String prompt)
	{
		wall = null;
		try
		{
			// A picked element that is not a Wall leaves wall null, and the method still returns
			// true.
			wall = document.GetElement(new Autodesk.Revit.UI.UIDocument(document).Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, filter, prompt)) as Autodesk.Revit.DB.Wall;
		}
		catch
		{
			return false;
		}
		return true;
	}

	public static System.Boolean PickWalls(Autodesk.Revit.DB.Document document, out System.Collections.Generic.List<Autodesk.Revit.DB.Wall> walls, Autodesk.Revit.UI.Selection.ISelectionFilter filter, System.String prompt)
	{
		walls = new System.Collections.Generic.List<Autodesk.Revit.DB.Wall>();
		// When no filter is given, the PickObjects overload without a filter is used.
		if (filter == null)
		{
			try
			{
				// Only whole-element references (REFERENCE_TYPE_NONE) are kept. The direct cast to
				// Wall throws for any other element, and the catch turns that into false.
				walls = (from x in new Autodesk.Revit.UI.UIDocument(document).Selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, prompt).AsEnumerable()
					where x.ElementReferenceType == Autodesk.Revit.DB.ElementReferenceType.REFERENCE_TYPE_NONE
					select x).Select((Autodesk.Revit.DB.Reference x) => (Autodesk.Revit.DB.Wall)document.GetElement(x)).ToList();
			}
			catch
			{
				return false;
			}
		}
		else
		{
			try
			{
				walls = (from x in new Autodesk.Revit.UI.UIDocument(document).Selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, filter, prompt).AsEnumerable()
					where x.ElementReferenceType == Autodesk.Revit.DB.ElementReferenceType.REFERENCE_TYPE_NONE
					select x).Select((Autodesk.Revit.DB.Reference x) => (Autodesk.Revit.DB.Wall)document.GetElement(x)).ToList();
			}
			catch
			{
				return false;
			}
		}
		return true;
	}
}
