/*
 * Implements the same four-member interface by passing each call straight to the static
 * ShortcutOrganiser from the referenced ShortcutManager namespace, with no state or checks of its
 * own.
 */
using Autodesk.Revit.UI;
using ShortcutManager.ShortcutOrganiserNS;

namespace InsertCivilData.Entities.TopoExploderNS.TopoSplitterNS.ShortcutManagerNS
{
    public class ShortcutManagerWrap : IShortcutManager
    {
        public void Init(UIControlledApplication uiControlledApplication)
        {
            ShortcutOrganiser.Init(uiControlledApplication);
        }

        public bool DoShortcutsExist()
        {
            return ShortcutOrganiser.DoShortcutsExist();
        }

        public void Paste()
        {
            ShortcutOrganiser.SendPasteShortCut();
        }

        public void Finish()
        {
            ShortcutOrganiser.SendFinishShortCut();
        }
    }
}
