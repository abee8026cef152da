namespace RentaVex
{
    internal static class Opt
    {
        public static double chordMagicTreshold;
        // The figure types, under the same hidden keys that RentaVex reads them with.
        public static readonly string ctrArc = ResourceStringTable.GetString(34589);
        public static readonly string ctrLine = ResourceStringTable.GetString(34613);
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
