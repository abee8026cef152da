/*
 * Once Init has created the timer, Start polls the screen cursor every 100 ms. While the cursor
 * stays within 2 pixels of the shared state's LastPoint on both axes, the timer rearms itself. The
 * first larger move sets the state's IsReset flag and ends polling.
 */
using System;
using System.Drawing;
using System.Timers;
using Timer = System.Timers.Timer;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory
{
    internal class InnerTimer : ITimer
    {
        private Timer _timer;

        public void Init()
        {
            _timer = new Timer();
            _timer.Interval = 100;
            _timer.Elapsed += CheckPosition;
        }

        public void Start()
        {
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
        }

        private void CheckPosition(object sender, ElapsedEventArgs e)
        {
            // The timer is stopped before each check so that ticks never overlap, and it restarts
            // only while the cursor is still near.
            _timer.Stop();
            var position = System.Windows.Forms.Cursor.Position;
            if (ComparePositions(position, IoC.IoCContainer.CurrentState.LastPoint))
                _timer.Start();
            else
                IoC.IoCContainer.CurrentState.IsReset = true;
        }

        private bool ComparePositions(Point pos1, Point pos2)
        {
            return Math.Abs(pos1.X - pos2.X) < 3 && Math.Abs(pos1.Y - pos2.Y) < 3;
        }
    }
}
