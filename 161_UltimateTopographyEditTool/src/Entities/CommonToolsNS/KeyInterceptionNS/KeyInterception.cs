
/*
 * Forwards the enable and disable calls to the singleton of the global KeyInterception class,
 * behind the IKeyInterception interface.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.KeyInterceptionNS;

internal class KeyInterception : IKeyInterception
{
    public void Enable()
    {
        global::KeyInterception.KeyInterception.GetInstance().Enable();
    }

    public void Disable()
    {
        global::KeyInterception.KeyInterception.GetInstance().Disable();
    }
}
