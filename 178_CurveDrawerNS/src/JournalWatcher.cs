using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Calls its handlers at the host's idle moments: Start hooks the application's Idling event, Stop
/// unhooks it, and while disabled the moments pass unused.
/// </summary>
internal sealed class JournalWatcher : SessionManager
{
    private UIApplication _uiApplication;
    private Action _handlers;
    private bool _enabled = true;

    public void Subscribe(Action handler) => _handlers += handler;

    public void Start(UIApplication uiApplication)
    {
        Stop();
        _uiApplication = uiApplication;
        _uiApplication.Idling += OnIdling;
    }

    public void Resume() => _enabled = true;

    public void Stop()
    {
        if (_uiApplication is null) return;
        _uiApplication.Idling -= OnIdling;
        _uiApplication = null;
    }

    public void SetEnabled(bool enabled) => _enabled = enabled;

    private void OnIdling(object sender, IdlingEventArgs e)
    {
        if (_enabled) _handlers?.Invoke();
    }
}
