/*
 * Keeps one process-wide minimum line length that any code can read or set; it starts at zero.
 */
using Autodesk.Revit.DB;

namespace ExportLandXmlIoC.Common.MiscClasses
{
    public static class Data
    {
        private static double m_MinLineLength;
        public static double MinLineLength
        {
            get { return m_MinLineLength; }
            set { m_MinLineLength = value; }
        }
    }
}
