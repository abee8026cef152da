using Autodesk.Revit.DB;

namespace EnvironmentTextBox
{
    /// <summary>
    /// Lengths in the units people give, in the host's internal unit (feet).
    /// </summary>
    internal static class UnitsConversionProvider
    {
        public static double GetInternalMeters(double meters)
            => UnitUtils.ConvertToInternalUnits(meters, UnitTypeId.Meters);
    }
}
