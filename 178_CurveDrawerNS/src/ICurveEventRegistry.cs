/*
 * Set up through Configure overloads and curve callbacks, one of which receives a nullable double
 * alongside the curves. It then returns ordered and final curve lists and a boundary Reference,
 * and Reset and ClearCaches drop what it holds.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal interface ICurveEventRegistry
{
    void Configure(UIApplication uiApplication);
    void Configure(Reference reference);
    void Configure(Action<IList<Curve>> callback);
    void Register(Action<IList<Curve>> callback);
    void Configure(Action<IList<Curve>, double?> callback);
    void Register(Action<IList<Curve>, double?> callback);
    void Configure(bool value);
    void Register(bool value);
    void Configure(int value);

    IList<Curve> OrderedUpdatedDashed();

    IList<Curve> GetFinalCurves();

    IList<Curve> OrderedUpdatedRevitDashed();

    /// <summary>
    /// Nullable, so callers must handle the case where no boundary Reference is held.
    /// </summary>
    Reference? Boundary();

    void ConfirmOffset();

    void Reset();

    void ClearCaches();
}
