using System.Collections.Generic;
using System.Linq;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
/// Schedule data for one mix. The headers are copied into a new list, so later changes to the
/// caller's list do not show here.
/// </summary>
internal sealed class MixScheduleInfo
{
    #region Constructors

    public MixScheduleInfo(string uniqueId, IList<string> scheduleFieldHeaders, string mixName)
    {
        UniqueId = uniqueId;
        MixName = mixName;
        // A null header list throws here.
        ScheduleFieldHeaders = scheduleFieldHeaders.ToList();
    }

    #endregion

    #region Properties

    public string UniqueId { get; private set; }

    public string MixName { get; private set; }

    public List<string> ScheduleFieldHeaders { get; private set; }

    #endregion
}
