/*
 * Computes one rectangle that encloses every monitor from Screen.Bounds, keeping the smallest top
 * and left and the largest bottom and right across all screens. Init must run before
 * GetCommonRectangle, which turns those edges into a Rectangle.
 */
using System.Drawing;
using System.Windows.Forms;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ScreenManagerNS;

internal class ScreenManagerAccordingToScales : IScreenManager
{
    #region Fields

    private Int32? _left;

    private Int32? _right;

    private Int32? _top;

    private Int32? _bottom;

    #endregion

    #region Public Methods

    public void Init()
    {
        ResetValues();

        var displays = Screen.AllScreens;

        for (var j = 0; j < displays.Length; j++) {
            // Bottom and Right are Top+Height and Left+Width, so the width and height computed
            // later come out as plain spans.
            var deviceMode = displays[j].Bounds;

            var top = deviceMode.Top;
            var left = deviceMode.Left;
            var bottom = deviceMode.Bottom;
            var right = deviceMode.Right;

            if (_top is null || top < _top.Value) {
                _top = top;
            }

            if (_left is null || left < _left.Value) {
                _left = left;
            }

            if (_bottom is null || bottom > _bottom.Value) {
                _bottom = bottom;
            }

            if (_right is null || right > _right.Value) {
                _right = right;
            }
        }
    }

    /// <summary>
    /// Throws InvalidOperationException when Init has not run or found no screens, since the edges
    /// are then still null.
    /// </summary>
    public Rectangle GetCommonRectangle()
    {
        return new Rectangle(_left!.Value, _top!.Value, _right!.Value - _left.Value, _bottom!.Value - _top.Value);
    }

    #endregion

    #region Non-Public Methods

    private void ResetValues()
    {
        _left = null;
        _right = null;
        _top = null;
        _bottom = null;
    }

    #endregion
}
