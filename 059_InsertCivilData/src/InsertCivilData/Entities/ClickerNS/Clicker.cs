/*
 * Simulates a left mouse click through the Windows mouse_event call. The click happens either at
 * once, after moving the cursor, or later from a one-shot timer that stores the target point and
 * clicks when it elapses.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Timers;
using Timer = System.Timers.Timer;

namespace InsertCivilData.Entities.ClickerNS;

internal class Clicker : IClicker
{
    [DllImport("user32.dll")]
    private static extern void mouse_event(int dwFlags, int dx, int dy, int dwData, int dwExtraInfo);

    private Timer _timer;
    private Point _point;
    private const int LeftDown = 0x02;
    private const int LeftUp = 0x04;

    public Clicker()
    {
        
    }

    public void MakeClick(Point point)
    {
        Cursor.Position = point;
        // Waits 200 ms after moving the cursor before pressing, blocking the calling thread for
        // that time.
        Thread.Sleep(200);
        SimulatePush(point);
        SimulateDrop(point);
    }

    public void MakeClick(Point point, int delay)
    {
        _timer = new Timer();
        // AutoReset false makes PostAction run once, and Elapsed is raised on a thread-pool
        // thread.
        _timer.AutoReset = false;
        _timer.Interval = delay;
        _timer.Elapsed += PostAction;
        _timer.Start();
        _point = point;
    }


    private void PostAction(object sender, ElapsedEventArgs e)
    {
        _timer.Stop();
        MakeClick(_point);
    }

    private void SimulateDrop(Point position)
    {
        mouse_event(LeftUp, position.X, position.Y, 0, 0);
    }
    
    private void SimulatePush(Point position)
    {
        mouse_event(LeftDown, position.X, position.Y, 0, 0);
    }
}
