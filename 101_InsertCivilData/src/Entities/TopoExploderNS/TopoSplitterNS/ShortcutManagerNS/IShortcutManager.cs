/*
 * Contract set up from a UIControlledApplication that checks whether shortcuts exist, pastes, and
 * finishes.
 */
using Autodesk.Revit.UI;

namespace InsertCivilData.Entities.TopoExploderNS.TopoSplitterNS.ShortcutManagerNS
{
    internal interface IShortcutManager
    {
        bool DoShortcutsExist();
        void Paste();
        void Finish();
        void Init(UIControlledApplication uiControlledApplication);
    }
}
