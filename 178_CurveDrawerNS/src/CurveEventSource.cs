/*
 * Keeps four private multicast delegates, one for each list type, with Add and Remove methods that
 * subscribe handlers and Raise methods that invoke them synchronously with the given list. The
 * overloads are chosen by the handler's list type. A handler taking IList<EnvCurveElement> added
 * through AddCurvesChangedHandler fires only from RaiseCurvesChanged with an EnvCurveElement list.
 * One added through AddElementsRemovedHandler fires only from RaiseElementsRemoved. Raising with
 * no subscribers does nothing.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.Entities.SelectionProviderNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveEventSource : ChangeNotifier
{
    private event Action<IList<Curve>> CacheCurveChanged;
    private event Action<IList<EnvCurveElement>> CurveEditingStarted;
    private event Action<IList<EnvCurveElement>> CurveEditingCompleted;
    private event Action<IList<CurvesChangedArgs>> CurveEditingCompletedWithArgs;

    public CurveEventSource()
    {
    }

    public void AddCurvesChangedHandler(Action<IList<Curve>> handler)
    {
        CacheCurveChanged += handler;
    }

    public void RemoveCurvesChangedHandler(Action<IList<Curve>> handler)
    {
        CacheCurveChanged -= handler;
    }

    /// <summary>
    /// Pairs with RaiseCurvesChanged(IList&lt;EnvCurveElement&gt;), not with RaiseElementsRemoved,
    /// although both take the same list type.
    /// </summary>
    public void AddCurvesChangedHandler(Action<IList<EnvCurveElement>> handler)
    {
        CurveEditingStarted += handler;
    }

    public void RemoveCurvesChangedHandler(Action<IList<EnvCurveElement>> handler)
    {
        CurveEditingStarted -= handler;
    }

    public void AddElementsRemovedHandler(Action<IList<EnvCurveElement>> handler)
    {
        CurveEditingCompleted += handler;
    }

    public void RemoveElementsRemovedHandler(Action<IList<EnvCurveElement>> handler)
    {
        CurveEditingCompleted -= handler;
    }

    public void AddCurvesChangedHandler(Action<IList<CurvesChangedArgs>> handler)
    {
        CurveEditingCompletedWithArgs += handler;
    }

    public void RemoveCurvesChangedHandler(Action<IList<CurvesChangedArgs>> handler)
    {
        CurveEditingCompletedWithArgs -= handler;
    }

    public void RaiseCurvesChanged(IList<EnvCurveElement> elements)
    {
        // The null-conditional call makes raising with no subscribers a no-op; subscribed handlers
        // run in subscription order on the caller's thread.
        CurveEditingStarted?.Invoke(elements);
    }

    public void RaiseElementsRemoved(IList<EnvCurveElement> elements)
    {
        CurveEditingCompleted?.Invoke(elements);
    }

    public void RaiseCurvesChanged(IList<CurvesChangedArgs> args)
    {
        CurveEditingCompletedWithArgs?.Invoke(args);
    }

    public void RaiseCurvesChanged(IList<Curve> curves)
    {
        CacheCurveChanged?.Invoke(curves);
    }
}
