using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Visits the views of an application and runs an action on each one.
/// </summary>
internal interface IViewIterator
{
    void ForEachView(UIApplication uiApplication);
    void ForEachView(Action<View> action);
    /// <summary>
    /// VisitViews and ForEachView both take a per-view action and differ only in which views they
    /// visit.
    /// </summary>
    void VisitViews(Action<View> action);
    void ForEachView(bool value);

    View GetPreviousView();

    void Detach();
}
