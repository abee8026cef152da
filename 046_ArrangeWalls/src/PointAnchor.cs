/*
 * Pairs a WPF point location with an active flag that starts true.
 */
using System.Windows;

sealed class PointAnchor
{
    public Point Location;
    public bool IsActive = true;

    public PointAnchor(Point location)
    {
        Location = location;
    }
}
