/// <summary>
/// Contract for a component with a single parameterless Initialize step.
/// </summary>
internal interface IInitializer
{
    void Initialize();
}
