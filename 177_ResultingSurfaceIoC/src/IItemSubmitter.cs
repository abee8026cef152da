using System.Collections.Generic;

internal interface IItemSubmitter
{
    /// <summary>
    /// Accepts any enumerable, so a lazy sequence is enumerated by the implementation.
    /// </summary>
    void Submit(IEnumerable<StatusMessage> messages);
}
