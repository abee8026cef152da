using System;
using System.Drawing;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The mouse hook of a drawing session over the host's main window: it reports the points clicked and
/// moved over and the end of the session (SketchSessionController over a SketchSession).
/// </summary>
internal interface MouseHookService
{
    event Action<Point> PointSelected;

    event Action<Point> PointChanged;

    event Action Finished;

    void MakePointInfoProducer(long sourceSignal);

    void Release();

    void Reset();

    void Activate();

    void Deactivate();

    void Update(bool enabled);

    void Update(int times);
}
