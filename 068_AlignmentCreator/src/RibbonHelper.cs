/*
 * Holds static state shared across the add-in: the active document handles, a registration flag
 * and a list of element ids.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal static partial class RibbonHelper
{
    public static Document ActiveDocument;
    public static UIDocument ActiveUIDocument;
    public static UIApplication ActiveUIApplication;
    /// <summary>
    /// Looked up once at type initialization; null when IsAlignmentTab matches no tab.
    /// </summary>
    private static Autodesk.Windows.RibbonTab _alignmentTab = Autodesk.Windows.ComponentManager.Ribbon.Tabs.FirstOrDefault(IsAlignmentTab);
    public static bool isRegistered = false;
    private static List<ElementId> _elementIds = new List<ElementId>();
}
