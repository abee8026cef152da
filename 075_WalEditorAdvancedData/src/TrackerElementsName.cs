/*
 * Holds the keys of the dictionary that WallTracker writes and reads. Each value is its own field
 * name through nameof, so renaming a field changes the stored key.
 */
namespace WalEditorAdvancedData
{
    static class TrackerElementsName
    {
        public static string thickness = nameof(thickness);
        public static string pnts = nameof(pnts);
        public static string center= nameof(center);
        public static string xAxis= nameof(xAxis);
        public static string yAxis= nameof(yAxis);
        public static string xRadius= nameof(xRadius);
        public static string yRadius= nameof(yRadius);
        public static string startParameter= nameof(startParameter);
        public static string endParameter= nameof(endParameter);
    }
}
