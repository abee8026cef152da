using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

/// <summary>
/// Represents a custom selection filter implementation that filters and highlights selectable objects in the Revit
/// user interface based on application-specific rules.
/// </summary>
/// <remarks>Use this class to control user interaction with elements and curves during selection operations
/// in Revit. It applies custom logic to determine whether an element or reference can be selected, and invokes a
/// callback with relevant curves for preview highlighting. This filter is typically used in scenarios where only
/// certain types of objects or geometries should be selectable by the user.</remarks>
internal sealed class CurveSelectionFilter : ISelectionFilter
{
    private readonly Document document;
    private readonly ElementFilter2 elementFilter;
    private readonly CurvePicker curvePicker;
    private readonly UIDocument uiDocument;
    private readonly ValueProvider valueProvider;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Action<IList<Curve>, double?> curvesPreviewed;

    /// <summary>
    /// Determines whether the specified element is permitted to be selected by the current filter.
    /// </summary>
    /// <remarks>This method allows filtering of elements based on custom criteria. Callers can use it
    /// to determine if an element should be included in further processing or selection contexts.</remarks>
    /// <param name="elem">The element to evaluate for selection eligibility. Cannot be null.</param>
    /// <returns>true if the element meets the filter's criteria and can be selected; otherwise, false.</returns>
    public bool AllowElement(Element elem)
    {
        // A curve element is accepted outright; anything else clears the preview before being
        // rejected.
        var result = elementFilter.IsCurveElement(elem);
        if (result)
        {
            return true;
        }

        // An empty list clears any highlight left from the previous element under the cursor.
        curvesPreviewed?.Invoke(new List<Curve>(), null);
        return false;
    }

    /// <summary>
    /// Determines whether the specified reference and position are permitted for the current selection or operation.
    /// </summary>
    /// <remarks>Use this method to filter or validate user interactions with geometry in the
    /// application. The implementation may trigger preview events when the cursor position is evaluated, allowing for
    /// dynamic feedback or highlighting in the user interface.</remarks>
    /// <param name="stRef">The reference to the element being evaluated for selection. This can be an edge, face, or other geometry type
    /// relevant to the current context.</param>
    /// <param name="xyz">The 3D point in space that may be used to determine context or filtering, such as a mouse cursor position.</param>
    /// <returns>true if the reference and position are valid for selection or operation; otherwise, false.</returns>
    public bool AllowReference(Reference stRef, XYZ xyz)
    {
        // References that do not resolve to a curve geometry are let through unchanged; only
        // curves get the cursor-position check.
        if (this.document.GetElement(stRef).GetGeometryObjectFromReference(stRef) is not Curve)
        {
            return true;
        }

        // A null precision means no pick tolerance is available, so the curve is rejected and the
        // preview cleared.
        var precision = valueProvider.GetPrecision();

        if (precision is null)
        {
            curvesPreviewed?.Invoke(new List<Curve>(), null);
            return false;
        }

        // Uses the screen cursor position from Windows Forms rather than the model point passed
        // in.
        var result = curvePicker.GetCurveByCursorPosition(uiDocument, stRef, precision.Value, Cursor.Position);

        // The preview list may hold a null entry when no curve lies under the cursor; the return
        // value below rejects that case.
        curvesPreviewed?.Invoke(new List<Curve>
        {
            result
        }, null);

        return result is not null;
    }
}
