/*
 * Computes the same covering rectangle of all displays as the other screen manager, but takes each
 * screen's Bounds from Windows Forms instead of querying the display mode. Init must run before
 * GetCommonRectangle, which throws while the edges are still null.
 */
using System.Drawing;
using System.Windows.Forms;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ScreenManagerNS
{
    internal class ScreenManagerAccordingToScales : IScreenManager
    {
        int? _left = null;
        int? _right = null;
        int? _top = null;
        int? _bottom = null;

        public void Init()
        {
            ResetValues();

            // Перебираем каждый экран.
            foreach (var screen in Screen.AllScreens)
            {
                // Right and Bottom of Bounds are exclusive, so the width and height later come out
                // as plain differences.
                var rectangle = screen.Bounds;

                // Обновляем объект.
                int top = rectangle.Top;
                if (_top == null || top < _top.Value) _top = top;

                var left = rectangle.Left;
                if (_left == null || left < _left.Value) _left = left;

                var bottom = rectangle.Bottom;
                if (_bottom == null || bottom > _bottom.Value) _bottom = bottom;

                var right = rectangle.Right;
                if (_right == null || right > _right.Value) _right = right;
            }
        }

        private void ResetValues()
        {
            _right = null;
            _left = null;
            _top = null;
            _bottom = null;
        }

        /// <summary>
        /// Результирующий прямоугольник. 
        /// По этому прямоугольнику мы получаем итоговый размер окна, которое будет запускаться.
        /// </summary>
        public Rectangle GetCommonRectangle()
        {
            // With a single screen, the result equals that screen's Bounds.
            return new Rectangle(_left.Value, _top.Value, _right.Value - _left.Value, _bottom.Value - _top.Value);
        }
    }
}
