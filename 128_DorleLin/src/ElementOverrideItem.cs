/*
 * Tracks one element's color override across a stored list of views. ApplyState records the key,
 * marks the item applied and sends the resolved color to every stored view through the view
 * overrider. Restore clears the flag and writes back the settings stored beside each view.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using DorleLin.Common;

internal sealed partial class ElementOverrideItem : IElementOverride
{
	private readonly Reference reference;

	private a.ColorKey state;

	private readonly bool isReadOnly;

	private bool isApplied;

	/// <summary>
	/// Each entry pairs a view with the OverrideGraphicSettings that Restore puts back on that
	/// view.
	/// </summary>
	private IList<(View View, OverrideGraphicSettings OverrideGraphicSettings)> viewOverrides;

	private readonly IViewOverrider viewOverrider;

	private readonly IColorResolver colorResolver;

	public Reference GetReference()
	{
		return reference;
	}

	public a.ColorKey GetState()
	{
		return state;
	}

	private void SetState(a.ColorKey value)
	{
		state = value;
	}

	public bool IsReadOnly()
	{
		return isReadOnly;
	}

	public bool IsApplied()
	{
		return isApplied;
	}

	public void ApplyState(a.ColorKey key)
	{
		SetState(key);
		isApplied = true;
		// The color is resolved once and then used for every view.
		Color color = colorResolver.GetColor(key);
		foreach (var entry in viewOverrides)
		{
			View view = entry.View;
			viewOverrider.Apply(view, GetReference().ElementId, color);
		}
	}

	public void Restore()
	{
		isApplied = false;
		foreach (var entry in viewOverrides)
		{
			View view = entry.View;
			OverrideGraphicSettings settings = entry.OverrideGraphicSettings;
			// The stored settings replace whatever ApplyState set on the element in that view.
			view.SetElementOverrides(GetReference().ElementId, settings);
		}
	}
}
