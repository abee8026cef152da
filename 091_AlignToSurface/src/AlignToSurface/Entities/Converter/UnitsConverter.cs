namespace AlignToSurface.Entities.Converter
{
    using Autodesk.Revit.DB;

    /// <summary>
    /// Holds the units of the active document, set at the start of each run.
    /// </summary>
    public class UnitsConverter : IUnitsConverter
    {
        private Units _units;

        public void SetUnits(Units units)
        {
            this._units = units;
        }
    }
}
