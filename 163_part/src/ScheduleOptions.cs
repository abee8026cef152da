/*
 * Carries the user's schedule choices: whether every instance is itemised, whether rows are
 * grouped by mix name, and which field types are shown.
 */
#region Namespaces

using System.Collections.Generic;
using System.Linq;
using PlantingAreaSchedule.Common;

#endregion

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class ScheduleOptions
{
    private readonly bool _itemiseEveryInstance;
    private readonly bool _groupByMixName;
    private readonly IList<EnvScheduleFieldType> _visibleFieldTypes;

    public ScheduleOptions(IList<EnvScheduleFieldType> visibleFieldTypes, bool itemiseEveryInstance,
        bool groupByMixName)
    {
        _itemiseEveryInstance = itemiseEveryInstance;
        _groupByMixName = groupByMixName;
        _visibleFieldTypes = visibleFieldTypes;
    }

    public bool IsItemiseEveryInstance => _itemiseEveryInstance;

    public bool IsGroupByMixName => _groupByMixName;

    public IList<EnvScheduleFieldType> GetSortedFieldTypes()
    {
        // Returns a new list ordered by the field type's default comparison, so column order does
        // not depend on the order given to the constructor. The stored list itself stays unsorted
        // and is not copied.
        return _visibleFieldTypes
            .OrderBy(t => t)
            .ToList();
    }
}
