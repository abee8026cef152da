/*
 * Holds one process-wide minimum line length that any code can read or set; it is zero until set.
 */
namespace ExportLandXmlIoC.Common.MiscClasses
{
    public static class Data
    {
        public static double MinLineLength { get; set; }
    }
}
