/// <summary>
/// Тип внутренних единиц измерения
/// </summary>
public enum InternalUnitType : int
{
	/// <summary>
	/// Returned by the unit lookups when a parameter has no matching unit type; no conversion in
	/// this file handles it specially.
	/// </summary>
	Undefined = -1,
	Length = 0,
	/// <summary>
	/// The name under which the wall layout window (050_VALRARO) reads Length.
	/// </summary>
	UT_Length = Length,
	/// <summary>
	/// The names under which the planting family manager (106_PlantingFamilyManager) reads Undefined and Length.
	/// </summary>
	UT_Undefined = Undefined,
	LENGTH_FEET = Length,
	DecimalFeet = Length,
	/// <summary>
	/// The names under which the topography modifier (107_ModifyTopography) reads Length.
	/// </summary>
	Default = Length,
	distance = Length,
	/// <summary>
	/// The name under which the topography modifier's sculpturing panel reads its gain, a height.
	/// </summary>
	UT_Distance_Angle = Length,
	/// The names under which the alignment creator (068_AlignmentCreator) reads Length.
	Feet = Length,
	Meters = Length,
	Angle = 1,
	Slope = 2,
	Area = 3,
	Currency = 4,
	Electrical_Current = 5,
	Electrical_Potential = 6,
	Electrical_Power = 7,
	HVAC_Airflow = 8,
	HVAC_DuctSize = 9,
	HVAC_Energy = 10,
	HVAC_Friction = 11,
	HVAC_Power = 12,
	HVAC_Pressure = 13,
	HVAC_Temperature = 14,
	HVAC_Velocity = 15,
	MassDensity = 16,
	Piping_Density = 17,
	Piping_Flow = 18,
	Piping_Pressure = 19,
	Piping_Temperature = 20,
	Piping_Velocity = 21,
	Piping_Viscosity = 22,
	Stress = 23,
	Volume = 24,
	Weight = 25,
	Number = 26,
	/// <summary>
	/// Never passed to the version-specific functions: every clOldConnector method that checks it
	/// rounds the value to a whole number itself.
	/// </summary>
	IntegerType = 27,
}
