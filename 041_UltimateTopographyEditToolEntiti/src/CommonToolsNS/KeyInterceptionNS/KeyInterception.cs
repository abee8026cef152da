/*
 * Forwards Enable and Disable to the single instance returned by the global KeyInterception
 * class's GetInstance, holding no state itself.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.KeyInterceptionNS
{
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
}
