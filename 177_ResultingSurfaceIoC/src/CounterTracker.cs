/*
 * Hands out numbers per CounterType. ResetCounters must run first to build one counter per enum
 * value, each starting at zero; every GetCounter call then returns that type's current value and
 * increments it under a lock.
 */
using ResultingSurfaceIoC.Services.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class CounterTracker : ICounterService
{
    private Dictionary<CounterType, uint> counters = null;
    private object syncRoot = new object();

    public CounterTracker()
    {

    }

    public void ResetCounters() => counters = CreateCounters();
    private Dictionary<CounterType, uint> CreateCounters() => Enum.GetValues(typeof(CounterType)).Cast<CounterType>().ToDictionary(x => x, x => (uint)0);

    public uint GetCounter(CounterType counterType)
    {
        // Before any reset there is no dictionary, so each call returns 0 and nothing is counted.
        if (counters == null) return 0;
        lock (syncRoot)
        {
            // Post-increment: the first call for a type returns 0, the next returns 1.
            return counters[counterType]++;
        }
    }
}
