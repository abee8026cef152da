/*
 * A SketchElementView built on a window handle with the radian angular unit, with its index fixed
 * at 7 and its row and column at 0. It also holds a curve-filter slot and a transform holder.
 */
using System;

internal sealed class UnitSettingsPreset : SketchElementView
{
	public UnitSettingsPreset(IntPtr windowHandle)
		: base(windowHandle, InternalUnitType.RadianAngularUnit)
	{
		index = 7;
		rowIndex = 0;
		columnIndex = 0;
	}

	[Serializable]
	private sealed class PresetFilterCache
	{
		public static readonly PresetFilterCache Instance = new PresetFilterCache();

		public static Func<Autodesk.Revit.DB.Curve, bool> Filter;
	}

	private sealed class TransformHolder
	{
		public Autodesk.Revit.DB.Transform transform;
	}
}
