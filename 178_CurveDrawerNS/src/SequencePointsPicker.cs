using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Follows the mouse over the host's windows while a control point of an alignment is dragged: it
/// reports each move and, on the release click, that the drag is finished. Rebind keeps the
/// handlers for the next drag.
/// </summary>
internal sealed class SequencePointsPicker
{
    private Action<Point> _moved;
    private Action _finished;
    private IList<IntPtr> _windowHandles = new List<IntPtr>();
    private SketchSession _session;

    public bool Rebind { get; set; } = true;

    public void SetMoveAction(Action<Point> moved) => _moved = moved;

    public void SetFinishAction(Action finished) => _finished = finished;

    public void SetWindowHandles(List<IntPtr> windowHandles) => _windowHandles = windowHandles;

    /// <summary>
    /// Starts following the mouse; with reportMoves false only the end of the drag is reported.
    /// </summary>
    public void Start(bool reportMoves)
    {
        Finish();
        _session = new SketchSession(_windowHandles.FirstOrDefault().ToInt64());
        if (reportMoves) _session.AddPointChangedHandler(x => _moved?.Invoke(x));
        _session.AddPointSelectedHandler(x => OnReleased());
        _session.Start();
    }

    public void Finish()
    {
        _session?.Stop();
        _session = null;
        if (Rebind) return;
        _moved = null;
        _finished = null;
    }

    private void OnReleased()
    {
        var finished = _finished;
        Finish();
        finished?.Invoke();
    }
}
