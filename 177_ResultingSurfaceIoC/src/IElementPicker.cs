using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The window in which the user picks among the found elements: placed by SetLocation (top, left), shown by Show
/// (true when accepted), read by GetSelectedIds.
/// </summary>
internal interface IElementPicker
{
    void SetLocation(double top, double left);

    bool Show(UIApplication application, IList<ElementId> elementIds);

    IList<ElementId> GetSelectedIds(Document document, IList<ElementId> elementIds);
}
