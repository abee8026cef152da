namespace AlignToSurface.Entities.Converter
{
    using Autodesk.Revit.DB;

    /// <summary>
    /// Keeps the units of the document that the tool works on.
    /// </summary>
    public interface IUnitsConverter
    {
        void SetUnits(Units units);
    }
}
