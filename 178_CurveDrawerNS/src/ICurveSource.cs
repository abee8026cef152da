using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Provides the curves a tool works on and tells callers when they change.
/// </summary>
internal interface ICurveSource
{
    void LoadCurves(UIApplication uiApplication);
    IList<Curve> LoadCurves();
    void LoadCurves(IList<Curve> curves);
    /// <summary>
    /// The callback runs once loading is done; SetCallback registers it without loading.
    /// </summary>
    void LoadCurves(Action callback);
    void SetCallback(Action callback);
}
