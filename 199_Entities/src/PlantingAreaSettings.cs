using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
/// Settings serialised with Newtonsoft.Json. The enums are written as names rather than numbers, so
/// stored text survives reordering of enum members.
/// </summary>
internal sealed class PlantingAreaSettings
{
    public string GuidValue { get; set; }

    public string Name { get; set; }

    public double GridSize { get; set; }

    public string FloorId { get; set; }

    public List<TypeRatioEntry> Types { get; set; }

    [JsonConverter(typeof(StringEnumConverter))]
    public SurfaceLayerSide AlignWith { get; set; }

    [JsonConverter(typeof(StringEnumConverter))]
    public PlantingLayout PlacingMethod { get; set; }

    public bool CreateTypeSchedule { get; set; }

    public string ScheduleId { get; set; }
}
