/*
 * Once started, this polls the cursor every 300 ms and sets the shared IsReset flag when the
 * cursor rests near the shared LastPoint. Init must run before Start or Stop.
 */
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
internal class InnerTimer : ITimer {
    private System.Timers.Timer? _timer;

    public void Init() {
        _timer = new System.Timers.Timer();
        _timer.Elapsed += CheckPosition;
        _timer.Interval = 300;
    }

    public void Start() => _timer.Start();

    public void Stop() => _timer.Stop();

    /// <summary>
    /// The timer restarts only while the cursor is 35 px or more from LastPoint on either axis; for
    /// example, (100,100) against (120,140) differs by 40 on Y, so polling goes on. Otherwise the
    /// timer stays stopped after setting the flag.
    /// </summary>
    private void CheckPosition(object sender, System.Timers.ElapsedEventArgs e) {
        _timer.Stop();
        var pos = System.Windows.Forms.Cursor.Position;
        if (!ComparePositions(pos, IoCContainer.CurrentState.LastPoint)) {
            _timer.Start();
            return;
        }

        IoCContainer.CurrentState.IsReset = true;
    }

    private bool ComparePositions(System.Drawing.Point pos1, System.Drawing.Point pos2)
        => System.Math.Abs(pos1.X - pos2.X) < 35 && System.Math.Abs(pos1.Y - pos2.Y) < 35;
}
