using System.Collections.Generic;

using Autodesk.Revit.DB;

using Autodesk.Revit.UI;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Colours, hides and highlights elements in views.
/// </summary>
internal interface IViewColorizer
{
    /// <summary>
    /// Takes a System.Drawing.Color, while GetColor returns a Revit Color. The two types are
    /// distinct.
    /// </summary>
    void ApplyColor(View view, ElementId elementId, System.Drawing.Color color);

    void Initialize(UIApplication uiApplication);

    Autodesk.Revit.DB.Color GetColor();

    void Refresh(View view);

    void HideElement(Element element);

    void ApplyToView(View view, IList<ElementId> elementIds);

    void HighlightElement(Element element);

    /// <summary>
    /// This overload also takes a SurfaceSource.
    /// </summary>
    void HighlightElement(Element element, SurfaceSource source);

    void ClearElements(IList<ElementId> elementIds);
}
