/*
 * Previews a fillet between two fixed lines while the user picks. Each AllowReference call
 * computes a fillet at the picked position, sends it to the listeners, and allows the reference
 * only when a fillet was produced. Small cursor moves reuse the last answer.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using System;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// 选择过程中根据光标位置预览两条直线间的倒角
/// </summary>
internal sealed class LineSelectionFilter : ISelectionFilter
{
    private readonly Line _firstLine;
    private readonly Line _secondLine;
    /// <summary>
    /// Kept in screen pixels. It starts at (0,0) with a cached result of false.
    /// </summary>
    private System.Drawing.Point _lastCursorPosition;
    private bool _lastResult;
    private Action<IList<Curve>, double?> _curvesChanged;

    public LineSelectionFilter(UIApplication uiApp, Line firstLine, Line secondLine)
    {
        this._firstLine = firstLine;
        this._secondLine = secondLine;
    }

    public void AddCurveListener(Action<IList<Curve>, double?> listener)
    {
        this._curvesChanged += listener;
    }

    public void RemoveCurveListener(Action<IList<Curve>, double?> listener)
    {
        this._curvesChanged -= listener;
    }

    public bool AllowElement(Element elem)
    {
        return true;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        // Motion is detected from the operating system's cursor position, not from the Revit
        // position argument.
        System.Drawing.Point cursorPosition = System.Windows.Forms.Cursor.Position;

        // A move of less than 3 pixels on both axes returns the cached result. For example, moving
        // from (100,100) to (102,101) reuses it.
        if (IsNear(this._lastCursorPosition, cursorPosition))
        {
            return this._lastResult;
        }

        this._lastCursorPosition = cursorPosition;

        Curve fillet = new LineFilletCalculator(this._firstLine, this._secondLine, position).Compute();

        // Listeners receive a one-item list, whose fillet may be null, and null as the second
        // argument.
        this._curvesChanged?.Invoke(new List<Curve>() { fillet }, null);

        this._lastResult = fillet != null;

        return this._lastResult;
    }

    private bool IsNear(System.Drawing.Point first, System.Drawing.Point second)
    {
        return Math.Abs(first.X - second.X) < 3 && Math.Abs(first.Y - second.Y) < 3;
    }
}
