namespace RentaVex
{
    internal static class Opt
    {
        public static double chordMagicTreshold;
        public static double maxDeviation_ft;
        public static double cosB;
        public static bool forceLine;

        static Opt()
        {
            // Lines are forced by default until a caller clears this flag.
            forceLine = true;
        }
    }
}
