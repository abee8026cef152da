/// <summary>
/// Single validity check, with no arguments.
/// </summary>
internal interface IValidatable2
{
    bool IsValid();
}
