/// <summary>
/// The state of the hidden-string accessor (StringResources): set to Loaded when its cache is made.
/// </summary>
[System.Flags]
internal enum ResourceOptions
{
    None = 0,
    Loaded = 1,
}
