/*
 * Executes on a list of References and returns a CurveShape. Callbacks run either through the
 * plain Execute overloads or the Async ones, and OnComplete and OnCancel register what runs for
 * each outcome. It also exposes the chosen references, option and point, and a diameter that may
 * be null.
 */
using CurveDrawerNS.Misc;
using CurveDrawerNS.Entities.Common.XYZComparerNS;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal interface IReferenceExecutor
{
    void Execute(UIApplication uiApplication);
    CurveShape Execute(IList<Reference> references);
    void Execute(bool value);
    void Execute(Action<bool> callback);
    void ExecuteAsync(Action<bool> callback);
    void Execute(Action callback);
    void ExecuteAsync(Action callback);
    void OnComplete(Action callback);
    void OnCancel(Action callback);

    IList<Reference> GetReferences();

    (double? Diameter, CurveModifyOptions Placement) GetDiameterAndPlacement();

    void CancelHllGuideCurve();

    DrawOptions GetSelectedOption();

    XYZ GetSelectedPoint();
}
