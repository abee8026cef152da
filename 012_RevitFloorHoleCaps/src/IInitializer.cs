/// <summary>
/// Contract for a single initialization step that takes no arguments and returns nothing.
/// </summary>
internal interface IInitializer
{
    void Initialize();
}
