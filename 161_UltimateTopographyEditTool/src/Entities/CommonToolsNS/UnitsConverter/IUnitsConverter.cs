using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.UnitsConverter
{
    using UltimateTopographyEditTool.Common.EnumsNS; // the tool's unit types: other parts hold a global InternalUnitType

    internal interface IUnitsConverter
    {
        /// <summary>
        /// Formats the value in the units of the document.
        /// </summary>
        string Format(double value, InternalUnitType internalUnitType);

        /// <summary>
        /// Returns false when the text cannot be parsed.
        /// </summary>
        bool Parse(string text, InternalUnitType internalUnitType, out double value);

        /// <summary>
        /// A length (the elevations the point panels show), as Format and Parse with Length.
        /// </summary>
        string Format(double value);

        bool Parse(string text, out double value);

        /// <summary>
        /// Sets the units used by Format and Parse.
        /// </summary>
        void SetUnits(Units units);
    }
}
