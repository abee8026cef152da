using ResultingSurfaceIoC.Services.Common;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ICounterService
{
    void ResetCounters();

    /// <summary>
    /// Counters are unsigned.
    /// </summary>
    uint GetCounter(CounterType counterType);
}
