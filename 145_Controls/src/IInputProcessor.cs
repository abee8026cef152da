namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal interface IInputProcessor
{
    void ProcessInput();
    /// <summary>
    /// One overload takes a string, one takes nothing.
    /// </summary>
    void ProcessInput(string p0);
}
