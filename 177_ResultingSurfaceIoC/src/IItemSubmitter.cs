using System.Collections.Generic;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface IItemSubmitter
{
    /// <summary>
    /// Accepts any enumerable, so a lazy sequence is enumerated by the implementation.
    /// </summary>
    void Submit(IEnumerable<StatusMessage> messages);
}
