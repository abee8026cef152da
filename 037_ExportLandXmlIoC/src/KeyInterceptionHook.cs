namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names
internal sealed class KeyInterceptionHook : ViewInitializer
{
    private KeyInterception.KeyInterception _keyInterception;

    public void Initialize()
    {
        _keyInterception = KeyInterception.KeyInterception.GetInstance();
    }

    public void Enable()
    {
        // Does nothing until Initialize has been called.
        _keyInterception?.Enable();
    }

    public void Disable2()
    {
        _keyInterception?.Disable();
    }
}
