using InsertCivilData.Common;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    /// <summary>
    /// The host's geometry tolerances that the Rhino conversion checks edges against: the short-curve tolerance the
    /// host gave at the tool's start (Data.ShortCurveTolerance).
    /// </summary>
    public class GeometryTolerance
    {
        public static GeometryTolerance Internal => new GeometryTolerance();

        public double ShortCurveTolerance => Data.ShortCurveTolerance;
    }
}
