/*
 * Small static helpers shared by the add-in: one returns the running Revit version string, and one
 * classifies a UnitType as measurable. EnvParameterHelper uses that classification to read such
 * parameters with AsDouble instead of as text.
 */
using ImportList.UI.Views.DataBaseView.ViewEntities;

namespace ImportList.Common
{
    /// <summary>
    /// CommonUtils
    /// </summary>
    public static class CommonUtils
    {
        /// <summary>
        /// GetCurrentRevitVersion.
        /// </summary>
        /// <param name="application">Revit.ApplicationServices.Application.</param>
        /// <returns>String with Revit version.</returns>
        public static string GetCurrentRevitVersion(Autodesk.Revit.ApplicationServices.Application application)
        {
            // Returns Application.VersionNumber unchanged, as a string.
            var revitVersion = application.VersionNumber;
            return revitVersion;
        }

        /// <summary>
        /// Method checks ParameterDataType is measurable or no.
        /// </summary>
        /// <param name="parameterDataType">Parameter Data Type.</param>
        /// <returns>True if ParameterDataType is measurable.</returns>
        public static bool IsMeasurableSpec(Autodesk.Revit.DB.UnitType parameterDataType)
        {
            // The grouped case labels fall through to a single return true. Any listed unit type
            // counts as measurable, and every other value reaches default. For example, UT_Length
            // returns true, so a length parameter is stored as a double, while UT_Undefined is not
            // listed and returns false.
            switch (parameterDataType)
            {
                case Autodesk.Revit.DB.UnitType.UT_Length:
                case Autodesk.Revit.DB.UnitType.UT_Area:
                case Autodesk.Revit.DB.UnitType.UT_Volume:
                case Autodesk.Revit.DB.UnitType.UT_Angle:
                case Autodesk.Revit.DB.UnitType.UT_HVAC_Energy:
                case Autodesk.Revit.DB.UnitType.UT_HVAC_Friction:
                case Autodesk.Revit.DB.UnitType.UT_HVAC_Power:
                case Autodesk.Revit.DB.UnitType.UT_HVAC_Pressure:
                case Autodesk.Revit.DB.UnitType.UT_HVAC_Temperature:
                case Autodesk.Revit.DB.UnitType.UT_HVAC_Velocity:
                case Autodesk.Revit.DB.UnitType.UT_HVAC_Airflow:
                case Autodesk.Revit.DB.UnitType.UT_HVAC_DuctSize:
                case Autodesk.Revit.DB.UnitType.UT_Electrical_Current:
                case Autodesk.Revit.DB.UnitType.UT_Electrical_Potential:
                case Autodesk.Revit.DB.UnitType.UT_Electrical_Power:
                case Autodesk.Revit.DB.UnitType.UT_Piping_Density:
                case Autodesk.Revit.DB.UnitType.UT_Piping_Flow:
                case Autodesk.Revit.DB.UnitType.UT_Piping_Pressure:
                case Autodesk.Revit.DB.UnitType.UT_Piping_Temperature:
                case Autodesk.Revit.DB.UnitType.UT_Piping_Velocity:
                case Autodesk.Revit.DB.UnitType.UT_Piping_Viscosity:
                case Autodesk.Revit.DB.UnitType.UT_Stress:
                // Five further members are matched by numeric value instead of by name; they
                // return true like the named cases.
                case (Autodesk.Revit.DB.UnitType)59:
                case (Autodesk.Revit.DB.UnitType)72:
                case (Autodesk.Revit.DB.UnitType)115:
                case (Autodesk.Revit.DB.UnitType)122:
                case (Autodesk.Revit.DB.UnitType)131:
                    return true;
                default:
                    return false;
            }
        }
    }
}
