/*
 * Holds the current start mode, split status and assistant-mode flag as settable properties.
 */
using InsertCivilData.Common;

namespace InsertCivilData.Entities.CurrentStateNS;

internal class CurrentState : ICurrentState
{
    public CurrentState()
    {
    }

    public StartMode StartMode { get; set; }
    public SplitStatus SplitStatus { get; set; }
    public bool IsInAssistantMode { get; set; }
}
