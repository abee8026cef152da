/*
 * Holds which schedule field types are checked and two display flags, and converts them to and
 * from JSON with Newtonsoft. CreateDefault picks the field types chosen by the FieldTypeExtensions
 * checks and leaves both flags off.
 */
using Newtonsoft.Json;
using PlantingAreaSchedule.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class ScheduleSettings
{
    private IList<EnvScheduleFieldType> checkedTypes;
    private bool itemiseEveryInstance;
    private bool isGroupByMixName;

    public ScheduleSettings()
    {
        // Json.NET uses this parameterless constructor when it deserializes, so CheckedTypes stays
        // an empty list when the JSON has no such key.
        this.CheckedTypes = new List<EnvScheduleFieldType>();
    }

    public ScheduleSettings(IList<EnvScheduleFieldType> checkedTypes, bool itemiseEveryInstance, bool isGroupByMixName)
    {
        this.CheckedTypes = checkedTypes;
        this.ItemiseEveryInstance = itemiseEveryInstance;
        this.IsGroupByMixName = isGroupByMixName;
    }

    public IList<EnvScheduleFieldType> CheckedTypes
    {
        get => this.checkedTypes;
        set => this.checkedTypes = value;
    }

    public bool ItemiseEveryInstance
    {
        get => this.itemiseEveryInstance;
        set => this.itemiseEveryInstance = value;
    }

    public bool IsGroupByMixName
    {
        get => this.isGroupByMixName;
        set => this.isGroupByMixName = value;
    }

    /// <summary>
    /// Only the three public properties are written; the private backing fields are not serialized.
    /// </summary>
    public string SerializeToJson() => JsonConvert.SerializeObject((object) this);

    public static ScheduleSettings DeserializeFromJson(string json) => JsonConvert.DeserializeObject<ScheduleSettings>(json);

    public static ScheduleSettings CreateDefault() => new ScheduleSettings(ScheduleSettings.GetDefaultFieldTypes(), false, false);

    public static IList<EnvScheduleFieldType> GetDefaultFieldTypes()
    {
        // The result is PlantMixName, PlantingArea and TotalPlantingCount, in the order
        // Enum.GetValues returns them.
        return Enumerable.Where<EnvScheduleFieldType>(Enumerable.Cast<EnvScheduleFieldType>(System.Enum.GetValues(typeof(EnvScheduleFieldType))), fieldType => fieldType.IsPlantingAreaOrCount() || fieldType.IsPlantMixOrArea() || fieldType.IsPlantMixName()).ToList<EnvScheduleFieldType>();
    }
}
