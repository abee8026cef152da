/*
 * Reads a per-user color and an on/off flag from a small text file, and builds, captures and
 * applies per-element graphic overrides in the Revit active view. ReadColorSetting yields a Color
 * that CreateSolidOverride turns into a solid-fill surface and line override. GetOverrides
 * snapshots the current overrides of some elements so that ApplyOverrides can restore them later,
 * while ApplyOverride paints every key with one setting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic.CompilerServices;

internal static class GraphicsOverrides
{
	/// <summary>
	/// The color keeps its default when the file, the key line or a parseable number is missing;
	/// enabled is left as passed unless its key line appears.
	/// </summary>
	public static Color ReadColorSetting(string fileName, ref bool enabled)
	{
		Application.CommonAppDataPath.ToString();
		Application.StartupPath.ToString();
		Application.LocalUserAppDataPath.ToString();
		Application.UserAppDataRegistry.ToString();
		string text;
		string path = string.Format(StringResolver.dj(1772140994), System.Environment.UserName, fileName);
		int colorValue = 16739117;
		if (File.Exists(path))
		{
			StreamReader streamReader = MyServices2.Computer.FileSystem.OpenTextFileReader(path);
			while (true)
			{
				text = streamReader.ReadLine();
				if (!Microsoft.VisualBasic.Information.IsNothing(text))
				{
					// A later color line overwrites an earlier one, and one that fails to parse
					// resets the color to the default instead of keeping the previous value.
					if (text.Contains(StringResolver.dj(1772140913)) & !text.Contains(StringResolver.dj(1772140899)))
					{
						try
						{
							colorValue = Convert.ToInt32(text.Replace(StringResolver.dj(1772140913), string.Empty).Replace(StringResolver.dj(1772140909), string.Empty));
						}
						catch (Exception projectError)
						{
							ProjectData.SetProjectError(projectError);
							colorValue = 16739117;
							ProjectData.ClearProjectError();
						}
					}
					if (text.Contains(StringResolver.dj(1772140885)))
					{
						try
						{
							// Any number other than 1 gives false; a successful parse ends the
							// scan, so later color lines go unread, while a failed parse sets true
							// and keeps reading.
							enabled = Conversions.ToBoolean(Microsoft.VisualBasic.Interaction.IIf(Convert.ToInt32(text.Replace(StringResolver.dj(1772140885), string.Empty).Replace(StringResolver.dj(1772140909), string.Empty)) == 1, true, false));
							break;
						}
						catch (Exception projectError2)
						{
							ProjectData.SetProjectError(projectError2);
							enabled = true;
							ProjectData.ClearProjectError();
						}
					}
				}
				if (text == null)
				{
					break;
				}
			}
			streamReader.Close();
		}
		Color result = ToColor(colorValue);
		return result;
	}

	/// <summary>
	/// On little-endian machines the low three bytes become red, green and blue; for example
	/// 0x00332211 gives bytes 11 22 33 00, so red 0x11, green 0x22, blue 0x33.
	/// </summary>
	private static Color ToColor(int value)
	{
		Color result;
		byte[] bytes = BitConverter.GetBytes(value);
		if (BitConverter.IsLittleEndian)
		{
			result = new Color(bytes[0], bytes[1], bytes[2]);
		}
		else
		{
			result = new Color(bytes[1], bytes[2], bytes[3]);
		}
		return result;
	}

	public static OverrideGraphicSettings CreateSolidOverride(Document doc, Color color)
	{
		OverrideGraphicSettings overrideGraphicSettings = new OverrideGraphicSettings();
		FilteredElementCollector source = new FilteredElementCollector(doc);
		IEnumerable<FillPatternElement> enumerable = Enumerable.Cast<FillPatternElement>(source.OfClass(typeof(FillPatternElement)));
		// First throws InvalidOperationException when the document has no solid fill pattern.
		ElementId elementId = enumerable.First(delegate(FillPatternElement pattern)
		{
			bool isSolidFill = pattern.GetFillPattern().IsSolidFill;
			return isSolidFill;
		}).Id;
		overrideGraphicSettings.SetSurfaceForegroundPatternId(elementId);
		overrideGraphicSettings.SetSurfaceForegroundPatternColor(color);
		overrideGraphicSettings.SetProjectionLineColor(color);
		return overrideGraphicSettings;
	}

	public static void ApplyOverrides(Document doc, Dictionary<ElementId, OverrideGraphicSettings> overrides)
	{
		for (int i = 0; i <= overrides.Count - 1; i = checked(i + 1))
		{
			// Keys and Values of one Dictionary enumerate in matching order, so index i of each
			// forms one stored pair.
			doc.ActiveView.SetElementOverrides(Enumerable.ElementAtOrDefault(overrides.Keys, i), Enumerable.ElementAtOrDefault(overrides.Values, i));
		}
	}

	public static void ApplyOverride(Document doc, Dictionary<ElementId, OverrideGraphicSettings> overrides, OverrideGraphicSettings settings)
	{
		for (int i = 0; i <= overrides.Count - 1; i = checked(i + 1))
		{
			// Only the keys are used; the stored values are ignored.
			doc.ActiveView.SetElementOverrides(Enumerable.ElementAtOrDefault(overrides.Keys, i), settings);
		}
	}

	public static Dictionary<ElementId, OverrideGraphicSettings> GetOverrides(Document doc, List<ElementId> ids)
	{
		Dictionary<ElementId, OverrideGraphicSettings> dictionary = new Dictionary<ElementId, OverrideGraphicSettings>();
		for (int i = 0; i <= ids.Count - 1; i = checked(i + 1))
		{
			// Add throws ArgumentException if an id appears twice in the list.
			dictionary.Add(ids[i], doc.ActiveView.GetElementOverrides(ids[i]));
		}
		return dictionary;
	}
}
