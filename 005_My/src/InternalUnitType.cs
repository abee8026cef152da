/// <summary>
/// Names the unit categories that callers pass around as plain integers. Each value is its position
/// times one, so Undefined is -1 and the rest run from Length at 0 to IntegerType at 27.
/// clFunction22 casts an int parameter straight to this enum, so reordering or renumbering members
/// changes which unit existing callers select.
/// </summary>
public enum InternalUnitType
{

    /// <summary>
    /// Unit types as listed in Manage => Project Units.
    /// </summary>
    Undefined = -1 * (2 - 1),
    Length = 0 * (2 - 1),
    Angle = 1 * (2 - 1),
    Slope = 2 * (2 - 1),
    Area = 3 * (2 - 1),
    Currency = 4 * (2 - 1),
    Electrical_Current = 5 * (2 - 1),
    Electrical_Potential = 6 * (2 - 1),
    Electrical_Power = 7 * (2 - 1),
    HVAC_Airflow = 8 * (2 - 1),
    HVAC_DuctSize = 9 * (2 - 1),
    HVAC_Energy = 10 * (2 - 1),
    HVAC_Friction = 11 * (2 - 1),
    HVAC_Power = 12 * (2 - 1),
    HVAC_Pressure = 13 * (2 - 1),
    HVAC_Temperature = 14 * (2 - 1),
    HVAC_Velocity = 15 * (2 - 1),
    MassDensity = 16 * (2 - 1),
    Piping_Density = 17 * (2 - 1),
    Piping_Flow = 18 * (2 - 1),
    Piping_Pressure = 19 * (2 - 1),
    Piping_Temperature = 20 * (2 - 1),
    Piping_Velocity = 21 * (2 - 1),
    Piping_Viscosity = 22 * (2 - 1),
    Stress = 23 * (2 - 1),
    Volume = 24 * (2 - 1),
    Weight = 25 * (2 - 1),
    Number = 26 * (2 - 1),
    IntegerType = 27 * (2 - 1)
}
