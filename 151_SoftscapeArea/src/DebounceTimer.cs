namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Windows.Forms;

/// <summary>
/// Calls its handler with the cursor's screen position once per interval, when the cursor has moved
/// (HighlightController hides a snap tag the cursor has left); it ticks on the host's UI thread.
/// </summary>
internal sealed class DebounceTimer
{
    private readonly Timer timer = new Timer();
    private Action<System.Drawing.Point> handler;
    private System.Drawing.Point lastPosition;

    public DebounceTimer()
    {
        timer.Tick += OnTick;
    }

    public void SetInterval(int milliseconds)
    {
        timer.Interval = milliseconds;
    }

    public void SetHandler(Action<System.Drawing.Point> value)
    {
        handler = value;
    }

    public void Start()
    {
        lastPosition = Cursor.Position;
        timer.Start();
    }

    public void Stop()
    {
        timer.Stop();
    }

    private void OnTick(object sender, EventArgs e)
    {
        System.Drawing.Point position = Cursor.Position;
        if (position == lastPosition)
            return;
        lastPosition = position;
        handler?.Invoke(position);
    }
}
