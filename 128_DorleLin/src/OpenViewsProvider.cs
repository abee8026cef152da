/*
 * Caches the open views of a UI document, leaving out sections, elevations and templates. The
 * setter overload must run before the getter, which returns null until then.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed class OpenViewsProvider : IModeProvider
{
	private List<View> openViews;

	public void __n87a375567dacb9b286c70bdd(UIDocument uiDocument)
	{
		// Keeps only elements that are View, then drops section types, elevation types and
		// templates, in the order the open UI views are returned.
		openViews = uiDocument.GetOpenUIViews()
			.Select((UIView uiView) => uiView.ViewId)
			.Select((ElementId id) => uiDocument.Document.GetElement(id))
			.Where((Element e) => e is View)
			.Cast<View>()
			.Where((View v) => v.ViewType != ViewType.Section && v.ViewType != ViewType.Elevation)
			.Where((View v) => !v.IsTemplate)
			.ToList();
	}

	public IList<View> __n87a375567dacb9b286c70bdd()
	{
		return openViews;
	}
}
