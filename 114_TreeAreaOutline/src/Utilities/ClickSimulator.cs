using System.Threading;

namespace TreeAreaOutline.Utilities
{
    /// <summary>
    /// The multi-clicker: presses the left button again and again while it runs, so that a pick the
    /// loop starts anew (a rectangle after a drag) takes the button the user still holds.
    /// </summary>
    public class ClickSimulator
    {
        private const int Interval = 100;
        private readonly PressKeyEntity pressKeyEntity;
        private Timer multiClicker;

        public ClickSimulator(PressKeyEntity pressKeyEntity)
        {
            this.pressKeyEntity = pressKeyEntity;
        }

        public void StartMultiClicker()
        {
            if (multiClicker == null)
            {
                multiClicker = new Timer(_ => pressKeyEntity.PressLeftButton(), null, Interval, Interval);
            }
        }

        public void StopMultiClicker()
        {
            multiClicker?.Dispose();
            multiClicker = null;
        }
    }
}
