using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <summary>
/// The view overrides of the highlight: the sources in the highlight colour, a picked element shown in it too, and its
/// own overrides put back when it is picked again.
/// </summary>
internal sealed partial class HighlightExternalHandler
{
	private void TemporaryModeHighliteElement(View view, Element element, ElementId solidFillPatternId)
	{
		view.SetElementOverrides(element.Id, GetHighlightOverrides(view.GetElementOverrides(element.Id), solidFillPatternId));
	}

	private void ReplaceDirectShapeVisibility(View view, Element element)
	{
		view.SetElementOverrides(element.Id, GetHighlightOverrides(view.GetElementOverrides(element.Id), PatternForTransparencyID));
	}

	/// <summary>
	/// Puts back the overrides the element had in the view before it was picked.
	/// </summary>
	private void ResetOverride(View view, ElementId elementId)
	{
		if (uiViewOverrides.TryGetValue(elementId, out Dictionary<ElementId, OverrideGraphicSettings> overrides) && overrides.TryGetValue(view.Id, out OverrideGraphicSettings saved))
		{
			view.SetElementOverrides(elementId, saved);
		}
	}

	/// <summary>
	/// The surface and cut patterns in the highlight colour, solid where the document has a solid fill.
	/// </summary>
	private OverrideGraphicSettings GetHighlightOverrides(OverrideGraphicSettings overrides, ElementId solidFillPatternId)
	{
		if (!solidFillPatternId.Equals(ElementId.InvalidElementId))
		{
			overrides.SetSurfaceForegroundPatternId(solidFillPatternId);
			overrides.SetCutForegroundPatternId(solidFillPatternId);
		}

		overrides.SetSurfaceForegroundPatternColor(HighlightColor);
		overrides.SetCutForegroundPatternColor(HighlightColor);
		return overrides;
	}
}
