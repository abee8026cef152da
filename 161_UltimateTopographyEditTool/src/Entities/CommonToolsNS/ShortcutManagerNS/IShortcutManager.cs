/*
 * Public contract with Init and two parameterless send calls, SendEditSketch and
 * SendCreateNewToposolid.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ShortcutManagerNS
{
    public interface IShortcutManager
    {
        void SendEditSketch();
        void SendCreateNewToposolid();

        void Init();
    }
}
