// Stand-in for the host (Revit API): the kinds of value of the units settings before specs replaced them.
namespace Autodesk.Revit.DB
{
    public enum UnitType
    {
        UT_Undefined = -2,
        UT_Length = 0,
        UT_Angle, UT_Slope, UT_Area, UT_Currency, UT_Electrical_Current, UT_Electrical_Potential, UT_Electrical_Power,
        UT_HVAC_Airflow, UT_HVAC_DuctSize, UT_HVAC_Energy, UT_HVAC_Friction, UT_HVAC_Power, UT_HVAC_Pressure, UT_HVAC_Temperature,
        UT_HVAC_Velocity, UT_Mass_Density, UT_Piping_Density, UT_Piping_Flow, UT_Piping_Pressure, UT_Piping_Temperature,
        UT_Piping_Velocity, UT_Piping_Viscosity, UT_Stress, UT_Volume, UT_Weight, UT_Number
    }
}
