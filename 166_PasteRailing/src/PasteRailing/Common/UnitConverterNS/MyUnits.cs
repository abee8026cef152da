namespace PasteRailing.Common.UnitConverterNS;

/// <summary>
/// The kinds of value the window's boxes hold; MyUnitsStuff maps each to its spec.
/// </summary>
public enum MyUnits
{
    Length
}
