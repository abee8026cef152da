/*
 * Two range kinds, Line (0) and Circle (1), that Newtonsoft.Json serialises through
 * GroupingConverter.
 */
using Newtonsoft.Json;

namespace InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses
{
    [JsonConverter(typeof(GroupingConverter))]
    public enum JSONRangeType
    {
        Line,
        Circle
    }
}
