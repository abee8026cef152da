/*
 * Holds one mix's element unique id, mix name and schedule field headers, and round-trips them as
 * JSON through Newtonsoft.Json.
 */
#region Namespaces

using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

#endregion

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class MixRecord
{
    public MixRecord(string uniqueId, IList<string> scheduleFieldHeaders, string mixName)
    {
        UniqueId = uniqueId;
        MixName = mixName;
        // ToList copies the headers, so later edits to the caller's list do not reach the record;
        // a null list throws here.
        ScheduleFieldHeaders = scheduleFieldHeaders.ToList();
    }

    public string UniqueId { get; private set; }

    public string MixName { get; private set; }

    public List<string> ScheduleFieldHeaders { get; private set; }

    public string Serialize()
    {
        return JsonConvert.SerializeObject(this);
    }

    public static MixRecord Deserialize(string json)
    {
        return JsonConvert.DeserializeObject<MixRecord>(json);
    }
}
