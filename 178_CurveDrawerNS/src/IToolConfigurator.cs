using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB;
using System;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Connects the tool's buttons and numeric value to actions and value getters.
/// </summary>
internal interface IToolConfigurator
{
    /// <summary>
    /// The three actions belong to the three getters; setValue writes the chosen value.
    /// </summary>
    void Configure(Action first, Action second, Action third, Func<int> getFirst, Action<int> setValue, Func<int> getSecond, Func<int> getThird);
    void Configure(Document document);
    /// <summary>
    /// Prepare runs before Configure for a document.
    /// </summary>
    void Prepare(Document document);
    void Configure(int value);

    void Complete();

    int GetCount();
}
