using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

/// <summary>
/// Per-schedule planting settings, serialized as JSON. Enums are stored by name, so renaming an
/// enum member breaks existing saved data.
/// </summary>
internal sealed class PlantingSettings
{
    public PlantingSettings()
    {
    }

    public string GuidValue { get; set; }
    public string Name { get; set; }
    public double GridSize { get; set; }
    public string FloorId { get; set; }
    public List<TypeRatio> Types { get; set; }

    [JsonConverter(typeof(StringEnumConverter))]
    public AlignmentMode AlignWith { get; set; }

    [JsonConverter(typeof(StringEnumConverter))]
    public PlacingMethodKind PlacingMethod { get; set; }

    public bool CreateTypeSchedule { get; set; }

    public string ScheduleId { get; set; }
}
