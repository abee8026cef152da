/*
 * Prompts the user to pick one wall or several walls in the document, first activating a default
 * view, and reports through the return value whether picking completed. Any exception, including
 * the user cancelling, yields false.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal static partial class WallPicker
{
	public static bool TryPickWall(Autodesk.Revit.DB.Document doc, out Autodesk.Revit.DB.Wall wall, Autodesk.Revit.UI.Selection.ISelectionFilter selFilter, string msgInfo)
	{
		wall = null;

		bool result;

		try
		{
			UIDocument uIDocument = new UIDocument(doc);
			if (uIDocument != null)
			{
				RevitExtensions.ActivateDefaultView(uIDocument);
			}

			Reference reference = uIDocument.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, selFilter, msgInfo);
			// A picked element that is not a Wall leaves wall null, while the method still returns
			// true.
			wall = (doc.GetElement(reference) as Autodesk.Revit.DB.Wall);
		}
		catch
		{
			result = false;
			return result;
		}
		result = true;

		return result;
	}

	public static bool TryPickWalls(Autodesk.Revit.DB.Document doc, out List<Autodesk.Revit.DB.Wall> walls, Autodesk.Revit.UI.Selection.ISelectionFilter selFilter, string msgInfo)
	{
		WallPicker.WallPickState state = new WallPicker.WallPickState();
		state.Document = doc;

		// walls is set to an empty list first, so callers get a non-null list even when picking
		// fails.
		walls = new List<Autodesk.Revit.DB.Wall>();

		bool result;

		// A null filter selects the PickObjects overload without one; the picked references are
		// then filtered and mapped through the state object's ajh and bxa, or through aji and bxb
		// when a filter is given.
		bool flag = selFilter == null;
		if (flag)
		{
			try
			{
				UIDocument uIDocument = new UIDocument(state.Document);
				if (uIDocument != null)
				{
					RevitExtensions.ActivateDefaultView(uIDocument);
				}

				IList<Reference> references = uIDocument.Selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, msgInfo);
				walls = references.Where(state.ajh).Select(state.bxa).ToList<Autodesk.Revit.DB.Wall>();
			}
			catch
			{
				result = false;
				return result;
			}
		}
		else
		{
			try
			{
				UIDocument uIDocument2 = new UIDocument(state.Document);
				if (uIDocument2 != null)
				{
					RevitExtensions.ActivateDefaultView(uIDocument2);
				}

				IList<Reference> references2 = uIDocument2.Selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, selFilter, msgInfo);
				walls = references2.Where(state.aji).Select(state.bxb).ToList<Autodesk.Revit.DB.Wall>();
			}
			catch
			{
				result = false;
				return result;
			}
		}
		result = true;

		return result;
	}

	private sealed partial class WallPickState
	{
		public WallPickState()
		{
		}

		public Autodesk.Revit.DB.Document Document;
	}
}
