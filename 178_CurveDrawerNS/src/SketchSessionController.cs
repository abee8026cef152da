using System;
using System.Drawing;

/// <summary>
/// Relays point events from a SketchSession to subscribers; MakePointInfoProducer must run before
/// any other member, or _session is null.
/// </summary>
internal sealed class SketchSessionController : MouseHookService
{
    private SketchSession _session;

    public event Action<Point> PointSelected;

    public event Action<Point> PointChanged;

    public event Action Finished;

    public void MakePointInfoProducer(long sourceSignal)
    {
        _session = new SketchSession(sourceSignal);
        // Selection and finish handlers both go through arw, told apart only by their delegate
        // type.
        _session.arw(OnPointSelected);
        _session.ary(OnPointChanged);
        _session.arw(OnFinished);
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
        // Releasing the session leaves the subscribed handlers in place; Reset or Activate can
        // reuse it.
        _session.ary();
    }

    public void Reset()
    {
        _session.asa();
    }

    public void Activate()
    {
        _session.arw();
    }

    public void Deactivate()
    {
        _session.asb();
    }

    public void Update(bool enabled)
    {
        _session.arw(enabled);
    }

    public void Update(int times)
    {
        _session.arw(times);
    }
}
