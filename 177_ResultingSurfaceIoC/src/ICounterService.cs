using ResultingSurfaceIoC.Services.Common;

internal interface ICounterService
{
    void ResetCounters();

    /// <summary>
    /// Counters are unsigned.
    /// </summary>
    uint GetCounter(CounterType counterType);
}
