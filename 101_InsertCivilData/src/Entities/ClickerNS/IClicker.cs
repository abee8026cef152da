/*
 * Simulates a click at a screen point, with an overload that takes a delay.
 */
using System.Drawing;

namespace InsertCivilData.Entities.ClickerNS
{
    internal interface IClicker
    {
        void MakeClick(Point point);
        void MakeClick(Point point, int delay);
    }
}
