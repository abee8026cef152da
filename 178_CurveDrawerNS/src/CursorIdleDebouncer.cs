/*
 * Fires subscribed callbacks once the cursor leaves the spot where it was armed. SetCallback()
 * arms the debouncer and records the current time and cursor position. Each HandleInput(Point)
 * then checks, under the lock, whether the cursor has moved far enough and enough time has passed
 * since arming; when both hold, it disarms and invokes the event outside the lock. HandleInput()
 * clears the state without firing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CursorIdleDebouncer : IInputHandler
{
    private DateTime? lastTime = null;
    private Point? lastPosition = null;
    private event Action idleElapsed;
    private bool isArmed;
    private readonly object sync = new object();

    public CursorIdleDebouncer()
    {
    }

    /// <summary>
    /// Adds the callback to the event; SetCallback(Action) removes it.
    /// </summary>
    public void HandleInput(Action callback)
    {
        this.idleElapsed += callback;
    }

    public void SetCallback(Action callback)
    {
        this.idleElapsed -= callback;
    }

    public void HandleInput()
    {
        this.lastTime = null;
        this.lastPosition = null;
        this.isArmed = false;
    }

    /// <summary>
    /// Compares against the arming position and time, not the previous call's, because neither is
    /// updated here; e.g. armed at (100,100), a call at (104,108) after 600 ms fires because Y
    /// moved 8 pixels.
    /// </summary>
    public void HandleInput(Point position)
    {
        lock (this.sync)
        {
            if (!this.isArmed) return;
            if (!this.HasMoved(position, this.lastPosition)) return;
            if (!this.HasElapsed(DateTime.Now, this.lastTime)) return;
            // Disarming inside the lock lets only one caller pass, so the event fires once per
            // arming.
            this.isArmed = false;
        }
        this.idleElapsed?.Invoke();
    }

    private bool HasMoved(Point position, Point? previous)
    {
        if (!previous.HasValue)
            return true;
        // Movement counts only when either axis changes by more than 5 pixels; a missing previous
        // position counts as moved.
        return Math.Abs(position.X - previous.Value.X) > 5 || Math.Abs(position.Y - previous.Value.Y) > 5;
    }

    private bool HasElapsed(DateTime now, DateTime? previous)
    {
        if (!previous.HasValue)
            return true;
        // The interval must be strictly over 500 ms.
        return (now - previous.Value).TotalMilliseconds > 500;
    }

    public void SetCallback()
    {
        lock (this.sync)
        {
            this.isArmed = true;
            this.lastTime = DateTime.Now;
            this.lastPosition = Cursor.Position;
        }
    }
}
