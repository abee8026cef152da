/*
 * Forwards the edit-sketch and create-toposolid shortcut requests to the global ShortcutOrganiser,
 * and initialises that organiser with a null argument.
 */
using System.Windows.Forms;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ShortcutManagerNS
{
	internal class ShortcutManager : IShortcutManager
	{
		public void SendEditSketch()
		{
			global::ShortcutManager.ShortcutOrganiserNS.ShortcutOrganiser.SendEditSketchShortCut();
		}

		public void SendCreateNewToposolid()
		{
			global::ShortcutManager.ShortcutOrganiserNS.ShortcutOrganiser.SendCreateToposolidShortCut();
		}

		public void Init()
		{
			try
			{
				// Any exception from initialisation is swallowed, so a failed setup never stops
				// the caller.
				global::ShortcutManager.ShortcutOrganiserNS.ShortcutOrganiser.Init(null);
			}
			catch
			{ 
				// do nothing
			}
		}
	}
}
