/*
 * Holds the current Revit document, its UI document and application, a list of element ids and an
 * active flag as static state. SetDocument derives the UI objects from the document, so it must
 * run before they are read.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal static class RevitContext
{
	public static Document Document;

	public static UIDocument UiDocument;

	public static UIApplication UiApplication;

	private static List<ElementId> elementIds = new List<ElementId>();

	public static bool IsActive = false;

	public static void SetDocument(Document document)
	{
		Document = document;

		UiDocument = new UIDocument(Document);

		UiApplication = UiDocument.Application;
	}

	public static void SetElementIds(List<ElementId> ids)
	{
		elementIds = ids;
	}

	public static void Activate()
	{
		IsActive = true;
	}

	public static void Deactivate()
	{
		IsActive = false;
	}

	public static void ResetState()
	{
	}

	public static void ReleaseState()
	{
	}
}
