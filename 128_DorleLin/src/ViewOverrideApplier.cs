/*
 * Colors elements in a view with a solid fill pattern and 50 percent surface transparency.
 * Initialize must run first: it stores the document, finds a solid fill pattern and reads a color
 * from a per-user, per-version file, with a fixed RGB value as fallback. Apply reads the element's
 * current overrides, changes only the color, pattern and transparency, and writes them back, so
 * other override settings are kept.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DorleLin.Common.Filters;

internal sealed class ViewOverrideApplier : IViewOverrider
{
	private UIApplication uiApplication;

	private Document document;

	private ElementId solidPatternId;

	private Color color;

	public void Initialize(UIApplication application)
	{
		uiApplication = application;
		document = application.ActiveUIDocument.Document;
		solidPatternId = this.FindSolidPatternId();
		// GetColor later returns this value. It is null when the file holds a non-numeric value.
		color = this.ReadColor(application.Application.VersionNumber);
	}

	public void Apply(View view, ElementId elementId, Color overrideColor)
	{
		this.SetOverrides(view, elementId, overrideColor);
	}

	public Color GetColor()
	{
		return color;
	}

	private void SetOverrides(View view, ElementId elementId, Color overrideColor)
	{
		OverrideGraphicSettings settings = view.GetElementOverrides(elementId);
		settings.SetSurfaceTransparency(50);
		settings.SetCutForegroundPatternColor(overrideColor);
		settings.SetSurfaceForegroundPatternColor(overrideColor);
		settings.SetCutForegroundPatternId(solidPatternId);
		settings.SetSurfaceForegroundPatternId(solidPatternId);
		settings.SetSurfaceTransparency(50);
		view.SetElementOverrides(elementId, settings);
	}

	private ElementId FindSolidPatternId()
	{
		// Takes the first solid fill pattern found, or InvalidElementId when the document has
		// none.
		return new FilteredElementCollector(document).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().FirstOrDefault((FillPatternElement f) => f.GetFillPattern().IsSolidFill)?.Id ?? ElementId.InvalidElementId;
	}

	private Color ReadColor(string version)
	{
		Color result = new Color((byte)0, (byte)59, (byte)186);
		// The path is built from table strings, the current user name and the host version.
		string path = StringTable.fa(1658894391) + Environment.UserName + StringTable.fa(1658894407) + version + StringTable.fa(1658894449);
		if (!File.Exists(path))
		{
			return result;
		}
		using StreamReader streamReader = new StreamReader(path);
		string text;
		while ((text = streamReader.ReadLine()) != null)
		{
			// Each matching line overwrites result, so the last match in the file wins.
			if (text.StartsWith(StringTable.fa(1658894464)))
			{
				// Only the text between the first and second '=' is parsed. A non-numeric value
				// returns null instead of the default color.
				if (!int.TryParse(text.Split('=')[1], out var value))
				{
					return null;
				}
				result = ToColor(value);
			}
		}
		return result;
	}

	private static Color ToColor(int value)
	{
		// Red is in the low byte, green in the next, blue in the third. For example, 197121 = 1 +
		// 2×256 + 3×65536 gives red 1, green 2, blue 3.
		int red = value % 256;
		int green = value / 256 % 256;
		int blue = value / 65536 % 256;
		return new Color((byte)red, (byte)green, (byte)blue);
	}
}
