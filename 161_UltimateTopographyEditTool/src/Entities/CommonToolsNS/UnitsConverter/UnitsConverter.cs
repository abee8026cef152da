/*
 * Formats numbers as text and parses text back to numbers through Revit's UnitFormatUtils, using
 * the Units object last passed to SetUnits. Each public overload maps the tool's unit type to a
 * Revit spec id and then hands off to a private Format or Parse helper. The overloads that take no
 * unit type treat the value as a length. SetUnits is expected to run first, because both helpers
 * pass the stored _units straight to UnitFormatUtils.
 */
using Autodesk.Revit.DB;
using System;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.UnitsConverter
{
    using UltimateTopographyEditTool.Common.EnumsNS; // the tool's unit types: other parts hold a global InternalUnitType

   internal class UnitsConverter : IUnitsConverter
   {
      private Units _units;

      public void SetUnits(Units units)
      {
         _units = units;
      }

      private string Format(double value, ForgeTypeId specTypeId)
      {
         // The final true asks for the value formatted for editing, as text a user could type back
         // into a field.
         return UnitFormatUtils.Format(_units, specTypeId, value, true);
      }

      private bool Parse(string text, ForgeTypeId specTypeId, out double value)
      {
         // TryParse reports failure through its return value instead of throwing, so unreadable
         // text yields false.
         return UnitFormatUtils.TryParse(_units, specTypeId, text, out value);
      }

      public string Format(double value, InternalUnitType internalUnitType)
      {
         var specTypeId = ConvertInternalUnitTypeToSpecTypeId(internalUnitType);
         return Format(value, specTypeId);
      }

      public string Format(double value) => Format(value, InternalUnitType.Length);

      public bool Parse(string text, out double value) => Parse(text, InternalUnitType.Length, out value);

      public bool Parse(string text, InternalUnitType internalUnitType, out double value)
      {
         var specTypeId = ConvertInternalUnitTypeToSpecTypeId(internalUnitType);
         return Parse(text, specTypeId, out value);
      }

      /// <summary>
      /// Angle maps to SpecTypeId.Slope, so angle values are formatted and parsed with the
      /// document's slope unit settings.
      /// </summary>
      private ForgeTypeId ConvertInternalUnitTypeToSpecTypeId(InternalUnitType internalUnitType)
      {
         switch (internalUnitType)
         {
            case InternalUnitType.Length:
               return SpecTypeId.Length;
            case InternalUnitType.Angle:
               return SpecTypeId.Slope;
            default:
               // Any unit type other than Length or Angle is rejected here, before UnitFormatUtils
               // is reached.
               throw new ArgumentOutOfRangeException(nameof(internalUnitType), internalUnitType, null);
         }
      }
   }
}
