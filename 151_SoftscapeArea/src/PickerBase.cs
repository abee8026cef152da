namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// Picks a sketch's points in the active view (SketchPointPicker).
/// </summary>
internal interface PickerBase
{
    IList<XYZ> PickPoints(UIApplication uiApplication, List<ElementId> elIds, bool isHorizontal, List<XYZ> initialPoints = null);
}
