/// <summary>
/// default(ToggleState) is Off.
/// </summary>
internal enum ToggleState
{
    Off = 0,
    On = 1,
}
