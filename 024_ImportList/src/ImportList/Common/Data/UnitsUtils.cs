/*
 * Pairs a display name with a length unit; new instances default to an empty name and meters.
 */
namespace ImportList.Common.Data
{
	public class UnitsUtils
	{
		public string Name { get; set; } = string.Empty;

		public clLengthUnit.UnitsName Units { get; set; } = clLengthUnit.UnitsName.Meters;
	}
}
