/*
 * Maps a number to a FaceOrientation with a dead band around zero, and compares orientations so
 * that an expected Zero matches anything.
 */
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
static class SignHelpers
    {
        public static FaceOrientation ClassifySign(double value)
        {
            // Values within 0.001 of zero count as zero: 0.0005 gives Zero and -0.002 gives
            // Negative.
            if (System.Math.Abs(value) < 0.001)
            {
                value = 0;
            }

            switch (System.Math.Sign(value))
            {
                case 1:
                    return FaceOrientation.Positive;

                case 0:
                    return FaceOrientation.Zero;

                case -1:
                    return FaceOrientation.Negative;

                default:
                    return FaceOrientation.Positive;
            }
        }

        /// <summary>
        /// True when both are equal or expected is Zero, so MatchesState(Negative, Zero) is true
        /// but MatchesState(Zero, Positive) is false.
        /// </summary>
        public static bool MatchesState(this FaceOrientation orientation, FaceOrientation expected)
        {
            return orientation.Equals(expected) || expected.Equals(FaceOrientation.Zero);
        }
    }
