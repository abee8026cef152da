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
