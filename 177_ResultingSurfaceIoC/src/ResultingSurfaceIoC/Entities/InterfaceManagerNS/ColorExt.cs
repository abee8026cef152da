/*
 * Converts System.Drawing colors to Revit colors by copying red, green and blue; alpha is dropped.
 */
using System.Drawing;
using Autodesk.Revit.DB;
using Color = Autodesk.Revit.DB.Color;

namespace ResultingSurfaceIoC.Entities.InterfaceManagerNS;

public static class ColorExt {
	public static Color ToRevitColor(this System.Drawing.Color color) {
		return new Color(color.R, color.G, color.B);
	}
}
