/*
 * Pixel tolerances for snapping: the hit-box margin and the distance at which a Tab-held snap
 * releases.
 */
namespace RevitWPFConnector.Model.Interaction.SnapToPoint
{
    public class SnapToPointOptions
    {
        public double OutsideOffsetInPx = 3;
        public double MaxDistanceBetweenSnapAndCursor = 20;
    }
}
