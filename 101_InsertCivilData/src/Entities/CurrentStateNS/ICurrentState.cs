/*
 * Shared run state: the start mode, the current split stage, and whether assistant mode is on.
 */
using InsertCivilData.Common;

namespace InsertCivilData.Entities.CurrentStateNS
{
    internal interface ICurrentState
    {
        StartMode StartMode { get; set; }
        SplitStatus SplitStatus { get; set; }
        bool IsInAssistantMode { get; set; }
    }
}
