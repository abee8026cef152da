using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.Entities.SelectionProviderNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The drawer's curve notifications: handlers learn of curves added, removed and changed and of the
/// preview curves; CurveEventSource raises them.
/// </summary>
internal interface ChangeNotifier
{
    void AddCurvesChangedHandler(Action<IList<Curve>> handler);

    void RemoveCurvesChangedHandler(Action<IList<Curve>> handler);

    void AddCurvesChangedHandler(Action<IList<EnvCurveElement>> handler);

    void RemoveCurvesChangedHandler(Action<IList<EnvCurveElement>> handler);

    void AddElementsRemovedHandler(Action<IList<EnvCurveElement>> handler);

    void RemoveElementsRemovedHandler(Action<IList<EnvCurveElement>> handler);

    void AddCurvesChangedHandler(Action<IList<CurvesChangedArgs>> handler);

    void RemoveCurvesChangedHandler(Action<IList<CurvesChangedArgs>> handler);

    void RaiseCurvesChanged(IList<EnvCurveElement> elements);

    void RaiseElementsRemoved(IList<EnvCurveElement> elements);

    void RaiseCurvesChanged(IList<CurvesChangedArgs> args);

    void RaiseCurvesChanged(IList<Curve> curves);
}
