namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System;

internal sealed class RandomNameProvider2 : INamed
{
    private readonly Random _random;

    public RandomNameProvider2()
    {
        _random = new Random();
    }

    /// <summary>
    /// Always returns an empty string.
    /// </summary>
    public string Name => "";
}
