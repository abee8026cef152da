namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// Overloads range from one element in one view to whole views or id lists; the one returning a
/// Revit colour yields a colour instead of applying it.
/// </summary>
internal interface IViewColorizer
{
	void ApplyColor(View view, ElementId id, System.Drawing.Color color);
	void ApplyColor(UIApplication app);
	Autodesk.Revit.DB.Color ApplyColor();
	void ApplyColor(View view);
	void ApplyColor(View view, IList<ElementId> ids);
	void ApplyColor(Element element);
	void ApplyColor(Element element, SelectionMode mode);
	/// <summary>
	/// Clears the colour set by the element overloads.
	/// </summary>
	void ResetColor(Element element);
	void ApplyColor(IList<ElementId> ids);
}
