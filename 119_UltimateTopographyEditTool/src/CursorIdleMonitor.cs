/*
 * Polls every two seconds once started, comparing the screen cursor with the position the active
 * UI document reports, and calls SetLevel(true) on that document as soon as they drift apart.
 * Initialize must run before Execute or Finish, since both use the timer it creates.
 */
using System;
using System.Drawing;
using System.Timers;
using Cursor = System.Windows.Forms.Cursor;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <inheritdoc />
internal sealed class CursorIdleMonitor : IStatusHandler {
    private Timer _timer;

    public void Initialize() {
        _timer = new Timer();
        // Interval in milliseconds; with no synchronizing object, Elapsed is raised on a
        // thread-pool thread, not the UI thread.
        _timer.Interval = 2000d;
        _timer.Elapsed += OnTimerElapsed;
    }

    public void Execute() {
        _timer.Start();
    }

    public void Finish() {
        _timer.Stop();
    }

    private void OnTimerElapsed(object sender, ElapsedEventArgs e) {
        // Stopping first keeps a slow handler from overlapping the next tick; the timer restarts
        // only while the cursor stays near, so one move away ends polling until Execute runs
        // again.
        _timer.Stop();
        Point cursorPosition = Cursor.Position;
        if (IsNear(cursorPosition, ServiceContainer.GetActiveUIDocument().GetCursorPosition())) {
            _timer.Start();
            return;
        }
        ServiceContainer.GetActiveUIDocument().SetLevel(true);
    }

    private bool IsNear(Point a, Point b) {
        // Both axes must differ by less than 5: (100,100) against (104,96) is near, (100,100)
        // against (105,100) is not.
        return Math.Abs(a.X - b.X) < 5 && Math.Abs(a.Y - b.Y) < 5;
    }
}
