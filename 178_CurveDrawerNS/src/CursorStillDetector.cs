/*
 * Polls the screen cursor every 500 ms and raises an event each time the cursor comes to rest at a
 * new spot. Run resets state and starts a one-shot timer that re-arms itself after each tick until
 * RunWithCallback() clears isRunning. Stop and Run(bool) only skip the check; the timer keeps
 * ticking.
 */
using System;
using System.Timers;
using System.Windows.Forms;
using System.Drawing;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

class CursorStillDetector : IAsyncRunner
{
    private bool isRunning;
    private Point? lastPosition;
    private Point? stillPosition;
    private bool isEnabled;
    private event Action cursorStopped;
    public CursorStillDetector()
    {
    }
    public void Run()
    {
        isRunning = true;
        lastPosition = null;
        stillPosition = null;
        isEnabled = true;
        StartTimer();
    }
    private void StartTimer()
    {
        var timer = new System.Timers.Timer();
        // AutoReset is off and OnTimerElapsed restarts the timer itself, so ticks never overlap
        // and a cleared isRunning ends the chain at the next tick.
        timer.AutoReset = false;
        timer.Interval = 500;
        timer.Elapsed += OnTimerElapsed;
        timer.Start();
    }
    private void OnTimerElapsed(object sender, ElapsedEventArgs e)
    {
        if (!isRunning) return;
        if (isEnabled) CheckCursor();
        if (isRunning) StartTimer();
    }
    private void CheckCursor()
    {
        var position = Cursor.Position;
        var moved = HasMoved(position, lastPosition);
        // The cursor counts as still when it has the same position on two ticks. The event fires
        // only if that spot differs from the last one reported, so resting longer does not fire
        // again. Example: (10,10) then (10,10) fires, and another (10,10) does not. A null
        // previous position counts as moved.
        if (!moved)
        {
            var movedSinceStill = HasMoved(position, stillPosition);
            if (movedSinceStill)
            {
                stillPosition = position;
                cursorStopped?.Invoke();
            }
            return;
        }
        lastPosition = position;
        return;
    }
    private bool HasMoved(Point position, Point? previous)
    {
        if (!previous.HasValue) return true;
        return position.X - previous.Value.X != 0 || position.Y - previous.Value.Y != 0;
    }
    public void RunWithCallback()
    {
        isRunning = false;
    }
    public void Run(Action callback)
    {
        cursorStopped += callback;
    }
    public void RunWithCallback(Action callback)
    {
        cursorStopped -= callback;
    }
    public void Stop()
    {
        isEnabled = false;
    }
    public void Run(bool paused)
    {
        isEnabled = !paused;
    }
}
