/*
 * Screen-pixel defaults: capture box padding 3, release distance 20.
 */
namespace RevitWPFConnector.Model.Interaction.SnapToPoint;
public class SnapToPointOptions
{
    public double OutsideOffsetInPx = 3;
    public double MaxDistanceBetweenSnapAndCursor = 20;
}
