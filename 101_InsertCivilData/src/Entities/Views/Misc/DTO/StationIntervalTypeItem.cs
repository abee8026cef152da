/*
 * Pairs a StationIntervalType with its display name. It can append a formatted length range, for
 * example "Name (0.00 m - 50.00 m)".
 */
using InsertCivilData.Common;
using InsertCivilData.Entities.UnitsConverter;
using InsertCivilData.IoC;


namespace InsertCivilData.Entities.Views.Misc.DTO;

internal class StationIntervalTypeItem
{
    public StationIntervalTypeItem(StationIntervalType stationIntervalType)
    {
        Type = stationIntervalType;
        Name = stationIntervalType.GetName();
    }

    public StationIntervalType Type { get; }
    public string Name { get; private set; }

    public void AddPostFixToName(double startValue, double endValue)
    {
        var unitsConverter = IoCContainer.ResolveMain<IUnitsConverter>();
        var startString = unitsConverter.Format(startValue, InternalUnitType.Length);
        var endString = unitsConverter.Format(endValue, InternalUnitType.Length);
        // The name is rebuilt from Type.GetName() and not appended to Name, so calling this again
        // replaces the old range and does not add a second one.
        Name = $"{Type.GetName()} ({startString} - {endString})";
    }
}
