/*
 * Revit selection filter that limits picking and reports candidate curves through messageAction.
 * AllowElement rejects elements that elementFilter disables, as well as the element behind
 * _reference. AllowReference resolves the hovered curve through elementCurveManager. When _isEqual
 * is set, it also resolves _reference against that curve. Every rejection is reported as an empty
 * list with a null value. The file also declares two private user32 imports.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using System.Runtime.InteropServices;

internal sealed partial class CurveSelectionFilter3 : ISelectionFilter
{
    private readonly UIApplication _application;
    private readonly Reference _reference;
    private readonly bool _isEqual;

    private readonly ElementFilter2 elementFilter;
    private readonly Document doc;
    private readonly ElementCurveManager elementCurveManager;
    private readonly ElementCache elementCache;
    public event Action<IList<Curve>, double?> messageAction;

    /// <summary>
    /// A rejection raises messageAction with an empty list before returning false.
    /// </summary>
    public bool AllowElement(Element x)
    {
        bool allowed = elementFilter.IsEnabled(x)
            && !x.Id.Equals(_reference.ElementId);
        if (!allowed)
        {
            messageAction?.Invoke(new List<Curve>(), null);
            return false;
        }
        return true;
    }

    public bool AllowReference(Reference x, XYZ y)
    {
        bool res = IsReferenceAllowed(x);

        if (!res)
        {
            messageAction?.Invoke(new List<Curve>(), null);
            return false;
        }

        Curve c = elementCurveManager.GetCurveOnMouseRef(x);

        // Without _isEqual, the hovered curve is reported on its own, with HermiteSpline left out
        // of the message. Acceptance depends only on the curve being non-null. For example, a null
        // curve is still sent as the list [null], and the method returns false.
        if (!_isEqual)
        {
            messageAction?.Invoke(new List<Curve>() { c }.Where(i => !(i is HermiteSpline)).ToList(), null);
            return c is not null;
        }
        else
        {
            // With _isEqual, a manager built around the hovered curve resolves _reference. If that
            // fails, the pick is rejected; otherwise both curves are reported, the hovered curve
            // first.
            Curve mousedCurve = new ElementCurveManager(doc, c).GetCurveOnMouseRef(_reference);

            if (mousedCurve is null)
            {
                messageAction?.Invoke(
                    new List<Curve>(), null);
                return false;
            }

            IList<Curve> result = new List<Curve>() { c, mousedCurve }
            .ToList();

            messageAction?.Invoke(result, null);

            return true;
        }
    }
}

/// <summary>
/// Private P/Invoke declarations for getting the foreground window handle and the thread and
/// process that own it.
/// </summary>
internal sealed class ForegroundWindowNative
{
    [DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId", SetLastError = true)]
    private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint
        lpdwProcessId);

    [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
    private static extern IntPtr GetForegroundWindow();
}
