/*
 * Exposes a paired Enable and Disable switch with no other members.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.KeyInterceptionNS
{
    internal interface IKeyInterception
    {
        void Enable();

        void Disable();
    }
}
