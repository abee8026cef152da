using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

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
    public SurfaceLayerSide AlignWith { get; set; }

    [JsonConverter(typeof(StringEnumConverter))]
    public PlantingLayout PlacingMethod { get; set; }

    public bool CreateTypeSchedule { get; set; }

    public string ScheduleId { get; set; }

    /// <summary>
    /// The highest numbered type parameter the mix needs: type i of the mix is shown in parameter
    /// i + 1. Not stored: it follows from the types.
    /// </summary>
    [JsonIgnore]
    public int Index => Types.Count;
}
