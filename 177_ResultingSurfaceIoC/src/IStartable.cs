/// <summary>
/// Contract for components that need an explicit start.
/// </summary>
internal interface IStartable
{
    void Start();
}
