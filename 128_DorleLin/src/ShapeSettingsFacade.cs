/*
 * Static access to the shared settings view model. It reads its option flags and align face type,
 * writes the registry counts into its text fields, and parses length text with the units of the
 * view model's document. Settings must be assigned before any member is used.
 */
using DorleLin.Common;
using ShapeByTopography;

internal sealed class ShapeSettingsFacade
{
	public static ShapeSettingsViewModel Settings;

	private static IElementRegistry registry;

	public static void UpdateTexts()
	{
		Settings.TopoText = registry.GetTopoCount().ToString();
		Settings.SlabText = registry.GetSlabCount().ToString();
	}

	/// <summary>
	/// Returns 0 when additional elevation is off, and otherwise the parsed RelativeElevation.
	/// </summary>
	public static double GetElevation()
	{
		if (!Settings.IsAdditionalElevationEnabled)
		{
			return 0.0;
		}
		return ParseLength(Settings.RelativeElevation);
	}

	public static double ParseLength(string text)
	{
		clOldConnector clOldConnector = new clOldConnector(Settings.document);
		// result starts at 0.0 and is passed by ref, so it stays 0.0 unless TryParse writes to it.
		double result = 0.0;
		clOldConnector.TryParse(text, Settings.document.GetUnits(), InternalUnitType.Length, ref result);
		return result;
	}

	public static bool ShouldProjectToSide()
	{
		return Settings.IsProjectToSide;
	}

	public static bool ShouldIncludePoints()
	{
		return Settings.IsIncludePoints;
	}

	public static bool ShouldJoinSlab()
	{
		return Settings.IsJoinSlab;
	}

	/// <summary>
	/// Asks the view model to raise its refresh request.
	/// </summary>
	public static void Reset()
	{
		Settings.RaiseRefreshRequested();
	}

	public static void Refresh()
	{
		Settings.vh();
	}

	public static bool ShouldAlignToStructuralLayer()
	{
		return Settings.IsAlignToStructuralLayer;
	}

	public static AlignFaceItem.AlignFaceType GetAlignFaceType()
	{
		return Settings.SelectedAlignFaceItem.AlignFaceItemType;
	}
}
