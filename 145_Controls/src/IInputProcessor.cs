internal interface IInputProcessor
{
    void ProcessInput();
    /// <summary>
    /// One overload takes a string, one takes nothing.
    /// </summary>
    void ProcessInput(string p0);
}
