using Autodesk.Revit.UI;

namespace worked_CutFillTopoParametersCalculation
{
    /// <summary>
    /// Usage statistics of the cut/fill calculation (runs that gave a result). No statistics server
    /// is part of this program, so each report is only counted here.
    /// </summary>
    public static class CutFillTopoParametersCalculation
    {
        public static int SentCount { get; private set; }

        public static void SendStatistics(UIApplication uiapp)
        {
            SentCount++;
        }
    }
}
