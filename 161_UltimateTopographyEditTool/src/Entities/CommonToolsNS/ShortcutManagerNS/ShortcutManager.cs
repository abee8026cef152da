/*
 * Forwards sketch-edit and create-toposolid requests to the static ShortcutOrganiser, and Init
 * starts it with a null argument while swallowing any exception it throws.
 */
using ShortcutManager.ShortcutOrganiserNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ShortcutManagerNS
{
  internal class ShortcutManager : IShortcutManager
  {
    public void SendEditSketch()
    {
      ShortcutOrganiser.SendEditSketchShortCut();
    }

    public void SendCreateNewToposolid()
    {
      ShortcutOrganiser.SendCreateToposolidShortCut();
    }

    public void Init()
    {
      try
      {
        ShortcutOrganiser.Init(null);
      }
      catch
      {
      }
    }
  }
}
