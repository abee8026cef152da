/*
 * Holds slope-copy settings fixed at construction: copy type, offset, accuracy and whether to
 * reset the shape.
 */
namespace MatchSlope.Common
{
    public class SlopeCloneOptions
    {
        public SlopeCloneOptions(ShapeCopyType type, double offset, double accuracy, bool isResetShape)
        {
            Type = type;
            Offset = offset;
            Accuracy = accuracy;
            IsResetShape = isResetShape;
        }

        public ShapeCopyType Type { get; }

        public double Offset { get; }

        public double Accuracy { get; }

        public bool IsResetShape { get; }

        public static SlopeCloneOptions Default
        {
            get
            {
                // Builds a new instance on each call: TopToTop with zero offset, zero accuracy and
                // no shape reset.
                return new SlopeCloneOptions(ShapeCopyType.TopToTop, 0, 0,false);
            }
        }
    }
}
