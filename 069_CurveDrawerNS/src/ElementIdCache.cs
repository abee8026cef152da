/*
 * Element id provider that maps integer keys to Revit element ids, with the UI application and
 * document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;

internal sealed class ElementIdCache : IElementIdProvider
{
	private UIApplication uiapp;

	private Document document;

	private Dictionary<int, ElementId> elementIds;

	public ElementIdCache()
	{
	}
}
