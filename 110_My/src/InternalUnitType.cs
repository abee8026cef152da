/// <summary>
/// Names kinds of measured quantity as integer values, with Undefined outside the counted range.
/// </summary>
public enum InternalUnitType
{
	/// <summary>
	/// At -1, so later members count from zero (Length 0, IntegerType 27); reordering them
	/// renumbers every value.
	/// </summary>
	Undefined = -1
	, Length
	, Angle
	, Slope
	, Area
	, Currency
	, Electrical_Current
	, Electrical_Potential
	, Electrical_Power
	, HVAC_Airflow
	, HVAC_DuctSize
	, HVAC_Energy
	, HVAC_Friction
	, HVAC_Power
	, HVAC_Pressure
	, HVAC_Temperature
	, HVAC_Velocity
	, MassDensity
	, Piping_Density
	, Piping_Flow
	, Piping_Pressure
	, Piping_Temperature
	, Piping_Velocity
	, Piping_Viscosity
	, Stress
	, Volume
	, Weight
	, Number
	, IntegerType
}
