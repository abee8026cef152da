using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;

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
}
