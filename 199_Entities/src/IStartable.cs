internal interface IStartable
{
    /// <summary>
    /// Starts the component.
    /// </summary>
    void Start();
}
