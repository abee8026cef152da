/*
 * Declares settable state: a StartMode, a SplitStatus, and an assistant-mode flag.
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
