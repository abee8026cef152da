/// <summary>
/// Reports whether one option is switched on.
/// </summary>
internal interface IOptionChecker
{
    bool IsEnabled();
}
