/*
 * Computes the rectangle that encloses all monitors. Update rescans Screen.AllScreens into four
 * nullable edges, and GetBounds turns those edges into a rectangle, so Update must run first.
 */
using System.Windows.Forms;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ScreenBoundsCalculator : BoundsProviderBase
{
    private int? _left;
    private int? _right;
    private int? _top;
    private int? _bottom;

    public void Update()
    {
        // Clearing the edges first lets the first screen seed each edge through the HasValue
        // checks.
        ResetBounds();

        foreach (Screen screen in Screen.AllScreens)
        {
            System.Drawing.Rectangle bounds = screen.Bounds;

            var top = bounds.Top;
            if (!_top.HasValue || top < _top.Value)
            {
                _top = top;
            }

            var left = bounds.Left;
            if (!_left.HasValue || left < _left.Value)
            {
                _left = left;
            }

            var bottom = bounds.Bottom;
            if (!_bottom.HasValue || bottom > _bottom.Value)
            {
                _bottom = bottom;
            }

            var right = bounds.Right;
            if (!_right.HasValue || right > _right.Value)
            {
                _right = right;
            }
        }
    }

    private void ResetBounds()
    {
        _left = null;
        _right = null;
        _top = null;
        _bottom = null;
    }

    public System.Drawing.Rectangle GetBounds()
    {
        // Example: screens (0,0,1920,1080) and (-1280,0,1280,1024) give (-1280,0,3200,1080). This
        // throws if Update found no screens, since the edges are still null.
        return new System.Drawing.Rectangle(_left.Value, _top.Value, _right.Value - _left.Value, _bottom.Value - _top.Value);
    }
}
