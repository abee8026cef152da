/*
 * Takes the document, picked references, flags and CurveDrawerManagerOptions through Configure
 * overloads. It reports EnvCurveElement lists either through registered callbacks or through the
 * EditingCurvesChanged event. Getters expose a pending offset, which may be null, the modify and
 * draw options, and a sample point.
 */
using WizardPickObjects.MultiPickObject.Entities;
using WizardPickObjects.MultiPickObject;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Misc;
using System.Linq;
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.PublicClassesNS;
using System;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal interface IElementReferenceManager
{
    void Configure(Document document);
    IList<Reference> Configure(IList<Reference> references, bool value);
    void Configure(bool value);
    void Configure(Action<IList<EnvCurveElement>> callback);
    void SubscribeElements(Action<IList<EnvCurveElement>> callback);
    void Configure(CurveDrawerManagerOptions options);

    event Action<IList<EnvCurveElement>> EditingCurvesChanged;

    double? GetPendingOffset();

    CurveModifyOptions GetCurveModifyOptions();

    XYZ GetSample();

    DrawOptions GetDrawOptions();
}
