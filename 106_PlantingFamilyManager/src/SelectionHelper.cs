namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal static class SelectionHelper
{
internal static void SelectElement(UIApplication uiApp, ElementId id)
{
	UIDocument activeUIDocument = uiApp.ActiveUIDocument;
	// Replaces the whole current selection with this single element.
	activeUIDocument.Selection.SetElementIds(new List<ElementId> { id });
}
}
