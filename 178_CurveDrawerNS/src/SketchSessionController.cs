/*
 * Wraps a SketchSession built from a signal value. It relays the session's point-selected,
 * point-changed and finished callbacks as public events, and forwards start, pause, stop, reset,
 * enable and step calls to it. MakePointInfoProducer must run before any other method, since they
 * all use the session it creates.
 */
using System;
using System.Drawing;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class SketchSessionController : MouseHookService
{
    private SketchSession _session;

    public event Action<Point> PointSelected;

    public event Action<Point> PointChanged;

    public event Action Finished;

    public void MakePointInfoProducer(long sourceSignal)
    {
        // Calling this again replaces the session; the earlier session keeps its handlers but no
        // longer receives control calls.
        _session = new SketchSession(sourceSignal);
        _session.AddPointSelectedHandler(OnPointSelected);
        _session.AddPointChangedHandler(OnPointChanged);
        _session.AddFinishedHandler(OnFinished);
    }

    private void OnFinished()
    {
        Finished?.Invoke();
    }

    private void OnPointChanged(Point point)
    {
        PointChanged?.Invoke(point);
    }

    private void OnPointSelected(Point point)
    {
        PointSelected?.Invoke(point);
    }

    public void Release()
    {
        _session.Stop();
    }

    public void Reset()
    {
        _session.Reset();
    }

    public void Activate()
    {
        _session.Start();
    }

    public void Deactivate()
    {
        _session.Pause();
    }

    public void Update(bool enabled)
    {
        // The bool overload toggles the session, while the int overload sets its step count.
        _session.SetEnabled(enabled);
    }

    public void Update(int times)
    {
        _session.SetStep(times);
    }
}
