/*
 * Holds program-wide state in public static fields: the active document and its units, a unit
 * connector, a fill pattern, seventeen color and graphics style slots, named colors, materials by
 * name, labels and status text. Any code can read or replace these fields. The class itself only
 * gives starting values and a Trace helper.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal static class RevitGlobals
{
    public static Document ActiveDocument;
    public static Units ProjectUnits;
    public static clOldConnector Connector;
    /// <summary>
    /// The windows read the unit connector under this name.
    /// </summary>
    public static clOldConnector UnitConverter => Connector;
    public static FillPatternElement FillPattern;

    /// <summary>
    /// Each slot pairs a Color with a GraphicsStyle; both parts stay null until assigned.
    /// </summary>
    public static (Color, GraphicsStyle) StyleSlot01;
    public static (Color, GraphicsStyle) StyleSlot02;
    public static (Color, GraphicsStyle) StyleSlot03;
    public static (Color, GraphicsStyle) StyleSlot04;
    public static (Color, GraphicsStyle) StyleSlot05;
    public static (Color, GraphicsStyle) StyleSlot06;
    public static (Color, GraphicsStyle) StyleSlot07;
    public static (Color, GraphicsStyle) StyleSlot08;
    public static (Color, GraphicsStyle) StyleSlot09;
    public static (Color, GraphicsStyle) StyleSlot10;
    public static (Color, GraphicsStyle) StyleSlot11;
    public static (Color, GraphicsStyle) StyleSlot12;
    public static (Color, GraphicsStyle) StyleSlot13;
    public static (Color, GraphicsStyle) StyleSlot14;
    public static (Color, GraphicsStyle) StyleSlot15;
    public static (Color, GraphicsStyle) StyleSlot16;
    public static (Color, GraphicsStyle) StyleSlot17;

    /// <summary>
    /// The labels and the status text start as empty strings, not null.
    /// </summary>
    public static string FirstLabel = string.Empty;
    public static string SecondLabel = string.Empty;

    private static ExternalEventRequest _lastRequest = ExternalEventRequest.Accepted;

    /// <summary>
    /// Several names share the same RGB value; for example RedColor, PureRedColor and SolidRedColor
    /// are all 255, 0, 0. Each is still its own Color instance and can be replaced on its own.
    /// </summary>
    public static Color VermilionColor = new Color(255, 70, 0);
    public static Color RedColor = new Color(255, 0, 0);
    public static Color CyanColor = new Color(0, 255, 255);
    public static Color MagentaColor = new Color(255, 0, 255);
    public static Color GrayColor = new Color(185, 185, 185);
    public static Color FuchsiaColor = new Color(255, 0, 255);
    public static Color DeepBlueColor = new Color(0, 59, 189);
    public static Color GreenColor = new Color(0, 255, 0);
    public static Color PureRedColor = new Color(255, 0, 0);
    public static Color OrangeColor = new Color(255, 165, 0);
    public static Color BlackColor = new Color(0, 0, 0);
    public static Color DarkShadeColor = new Color(0, 0, 0);
    public static Color LightGrayColor = new Color(200, 200, 200);
    public static Color SolidRedColor = new Color(255, 0, 0);
    public static Color OutlineColor = new Color(0, 0, 0);
    public static Color PinkColor = new Color(255, 0, 255);
    public static Color LimeColor = new Color(48, 203, 0);
    public static Color BrickColor = new Color(156, 21, 21);
    public static Color NeutralBlackColor = new Color(0, 0, 0);
    public static Color MidGrayColor = new Color(128, 128, 128);
    public static Color PaleGrayColor = new Color(230, 230, 230);

    /// <summary>
    /// This is a list of pairs, so a name may occur more than once, and finding a material means a
    /// linear scan.
    /// </summary>
    public static List<(string, Material)> MaterialsByName = new();
    public static int RevitYear = 2023;

    /// <summary>
    /// Writes the value to the trace listeners.
    /// </summary>
    public static void Trace(object value)
    {
        System.Diagnostics.Trace.WriteLine(value);
    }
    public static string StatusText = string.Empty;
    /// <summary>
    /// Read from StringTable once, during static initialization of the class.
    /// </summary>
    public static string DefaultLabel = StringTable.Get(-1649597795);
    public static bool IsPreviewActive = false;
}
