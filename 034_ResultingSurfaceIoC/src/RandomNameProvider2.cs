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
