using System;
using Autodesk.Revit.UI;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Calls its handlers at the host's idle moments while started and enabled (JournalWatcher).
/// </summary>
internal interface SessionManager
{
    void Subscribe(Action handler);

    void Start(UIApplication uiApplication);

    void Resume();

    void Stop();

    void SetEnabled(bool enabled);
}
