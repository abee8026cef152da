namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Pause turns key interception on and Resume turns it off.
/// </summary>
internal sealed class KeyInterceptionToggle : IPhaseControl
{
    public KeyInterceptionToggle()
    {
    }
    public void Pause()
    {
        KeyInterception.KeyInterception.GetInstance().Enable();
    }
    public void Resume()
    {
        KeyInterception.KeyInterception.GetInstance().Disable();
    }
}
