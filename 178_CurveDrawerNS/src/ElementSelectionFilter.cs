/*
 * Turns Revit's pick filtering into a hover tracker. AllowElement applies an optional element
 * predicate. AllowReference is called as the cursor moves over candidates; it reports each newly
 * hovered reference to subscribers and returns false in every branch, so nothing is ever accepted
 * as a pick. Repeat reports are suppressed by remembering the last cursor position, the last
 * reference and, for polylines, the last segment index. ResetState clears the remembered edge and
 * position so the next hover is reported again.
 */
using System;
using System.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

sealed class ElementSelectionFilter : ISelectionFilter
{
    /// <summary>
    /// Receives each newly hovered reference.
    /// </summary>
    private event Action<Reference> RefChanged;

    /// <summary>
    /// Fires for every supported reference before the position check, even when that hover is then
    /// suppressed.
    /// </summary>
    private event Action RefMonitor;
    private readonly UIApplication uiapp;
    private readonly SelectionFilterFactory selectionFilterFactory;
    private readonly Func<Autodesk.Revit.DB.Element, bool> elementFilter;
    private readonly bool allowVerticalFace;
    /// <summary>
    /// Captured once from the active document at construction and used for all element lookups
    /// below.
    /// </summary>
    private readonly Document doc;
    private Autodesk.Revit.DB.Reference oldSelectedEdge;
    /// <summary>
    /// Screen position of the last call that passed the 3-pixel check.
    /// </summary>
    private System.Drawing.Point? oldMousePosition;
    /// <summary>
    /// Segment index of the last reported reference within its polyline, or 0 for geometry that is
    /// not a polyline.
    /// </summary>
    private int? oldPolyLineIndex;
    /// <summary>
    /// Guards the edge and mouse-position fields, which ResetState can clear between hover calls.
    /// </summary>
    private object lockObj=new object();

    public ElementSelectionFilter(UIApplication uiapp, SelectionFilterFactory selectionFilterFactory, Func<Autodesk.Revit.DB.Element, bool> elementFilter, bool allowVerticalFace)
    {
        this.uiapp = uiapp;
        this.selectionFilterFactory = selectionFilterFactory;
        this.elementFilter = elementFilter;
        this.allowVerticalFace = allowVerticalFace;
        this.doc = this.uiapp.ActiveUIDocument.Document;
        this.oldSelectedEdge = null;
        this.oldMousePosition = null;
        this.oldSelectedEdge = null;
        this.oldPolyLineIndex = null;
    }
    /// <summary>
    /// Adds a handler without a lock. It builds the combined delegate from a snapshot and swaps it
    /// in only if the field still holds that snapshot, retrying otherwise, so concurrent adds and
    /// removes are not lost.
    /// </summary>
    public void AddCursorHandler(Action<Reference> action)
    {
        Action<Reference> action2 = this.RefChanged;
        Action<Reference> action3;
        do
        {
            action3 = action2;
            Action<Reference> value = (Action<Reference>)Delegate.Combine(action3, action);
            action2 = Interlocked.CompareExchange(ref this.RefChanged, value, action3);
        }
        while (action2 != action3);
    }
    /// <summary>
    /// Uses the same compare-and-swap loop to remove a handler; removing a handler that is absent
    /// leaves the chain unchanged.
    /// </summary>
    public void RemoveCursorHandler(Action<Reference> action)
    {
        Action<Reference> action2 = this.RefChanged;
        Action<Reference> action3;
        do
        {
            action3 = action2;
            Action<Reference> value = (Action<Reference>)Delegate.Remove(action3, action);
            action2 = Interlocked.CompareExchange(ref this.RefChanged, value, action3);
        }
        while (action2 != action3);
    }

    /// <summary>
    /// Overload for the parameterless RefMonitor chain, using the same retry loop.
    /// </summary>
    public void AddCursorHandler(Action action)
    {
        Action action2 = this.RefMonitor;
        Action action3;
        do
        {
            action3 = action2;
            Action value = (Action)Delegate.Combine(action3, action);
            action2 = Interlocked.CompareExchange(ref this.RefMonitor, value, action3);
        }
        while (action2 != action3);
    }
    public void RemoveCursorHandler(Action action)
    {
        Action action2 = this.RefMonitor;
        Action action3;
        do
        {
            action3 = action2;
            Action value = (Action)Delegate.Remove(action3, action);
            action2 = Interlocked.CompareExchange(ref this.RefMonitor, value, action3);
        }
        while (action2 != action3);
    }
    public bool AllowElement(Element element)
    {
        // With no predicate, every element is allowed.
        bool result = this.elementFilter?.Invoke(element) ?? true;
        return result;
    }

    public bool AllowReference(Reference reference, XYZ point)
    {
        // Unsupported references are rejected before any handler runs or any state changes.
        bool flag = !this.selectionFilterFactory.IsSupportedReference(doc, reference, this.uiapp.ActiveUIDocument.ActiveGraphicalView);
        bool result;
        if (flag)
        {
            result = false;
        }
        else
        {
            this.RefMonitor?.Invoke();
            System.Drawing.Point position = System.Windows.Forms.Cursor.Position;
            // Example: with the last position at (100,100), a move to (102,101) is within 3 pixels
            // on both axes and ignored, while (103,100) passes. The stored position only moves
            // when the check passes, so slow movement adds up until it is 3 pixels from the last
            // accepted point.
            bool flag2 = this.IsTooCloseToOldMousePosition(position, this.oldMousePosition);
            if (flag2)
            {
                result = false;
            }
            else
            {
                lock (lockObj)
                {
                    this.oldMousePosition = new System.Drawing.Point?(position);
                }
                int newPolylineIndex = this.GetPolyLinePointIndex(reference);
                // The same reference on the same polyline segment is not reported twice in a row.
                var hasSimilar = this.HasSimilar(reference, this.oldSelectedEdge, newPolylineIndex);
                bool flag3 = hasSimilar;
                if (flag3)
                {
                    result = false;
                }
                else
                {
                    lock (lockObj)
                    {
                        this.oldSelectedEdge = reference;
                    }
                    this.oldPolyLineIndex = newPolylineIndex;
                    this.RefChanged?.Invoke(reference);
                    // Redraws views so that display changes made by subscribers show up while
                    // hovering.
                    this.uiapp.ActiveUIDocument.UpdateAllOpenViews();
                    // Returning false keeps Revit from accepting the hovered reference as a
                    // selection.
                    result = false;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns true only for a repeat. Both references must be present and equal by stable
    /// representation, and then either vertical faces are not allowed or the polyline segment index
    /// matches the remembered one. With vertical faces allowed, moving to another segment of the
    /// same polyline counts as new.
    /// </summary>
    private bool HasSimilar(Reference newReference, Reference oldReference, int polyLineIndex)
    {
        bool flag = newReference == null || oldReference == null;
        bool result;
        if (flag)
        {
            result = false;
        }
        else
        {
            bool sameReference = newReference.ConvertToStableRepresentation(this.doc).Equals(oldReference.ConvertToStableRepresentation(this.doc));
            if (!sameReference)
            {
                result = false;
            }
            else if (!this.allowVerticalFace)
            {
                result = true;
            }
            else if (this.oldPolyLineIndex == null)
            {
                result = false;
            }
            else
            {
                result = polyLineIndex == this.oldPolyLineIndex.Value;
            }
        }
        return result;
    }

    /// <summary>
    /// Geometry that is not a polyline always maps to index 0. For a polyline, the segment nearest
    /// the reference's global point is chosen.
    /// </summary>
    private int GetPolyLinePointIndex(Reference reference)
    {
        GeometryObject geometryObjectFromReference = this.doc.GetElement(reference).GetGeometryObjectFromReference(reference);
        PolyLine polyLine = geometryObjectFromReference as PolyLine;
        bool flag = !(polyLine != null);
        int value;
        if (flag)
        {
            value = 0;
        }
        else
        {
            value = new PolyLineCurveProvider(polyLine).FindNearestCurveIndex(reference.GlobalPoint);
        }
        return value;
    }

    /// <summary>
    /// A move counts as too close only when both axes differ by less than 3 pixels. With no
    /// previous position, a move is never too close.
    /// </summary>
    private bool IsTooCloseToOldMousePosition(System.Drawing.Point newMousePosition, System.Drawing.Point? oldMousePosition)
    {
        bool flag = oldMousePosition == null;
        bool result;
        if (flag)
        {
            result = false;
        }
        else
        {
            result = Math.Abs(newMousePosition.X - oldMousePosition.Value.X) < 3 && Math.Abs(newMousePosition.Y - oldMousePosition.Value.Y) < 3;
        }
        return result;
    }

    /// <summary>
    /// Clearing the edge makes HasSimilar return false on the next call, whatever the stored
    /// polyline index is.
    /// </summary>
    public void ResetState()
    {
        lock (lockObj)
        {
            this.oldSelectedEdge = null;
            this.oldMousePosition = null;
        }
    }
}
