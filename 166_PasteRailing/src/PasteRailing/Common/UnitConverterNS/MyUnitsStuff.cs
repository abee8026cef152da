/*
 * Maps MyUnits to Revit spec ids. Only Length is mapped; every other value throws
 * ArgumentOutOfRangeException.
 */
using System;
using Autodesk.Revit.DB;

namespace PasteRailing.Common.UnitConverterNS;

public static class MyUnitsStuff
{
    public static ForgeTypeId GetSpecTypeId(this MyUnits myUnits)
    {
        switch (myUnits)
        {
            case MyUnits.Length: return SpecTypeId.Length;
        }

        throw new ArgumentOutOfRangeException(nameof(myUnits), myUnits, null);
    }
}
