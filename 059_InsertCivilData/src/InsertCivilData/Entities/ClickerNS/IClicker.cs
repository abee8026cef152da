/*
 * Declares a click at a System.Drawing screen point, with an overload that adds an integer delay.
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
