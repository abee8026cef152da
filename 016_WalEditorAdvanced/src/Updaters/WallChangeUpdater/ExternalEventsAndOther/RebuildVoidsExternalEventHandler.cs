/*
 * Runs GetWallsCommand on the document and ids given through SetDoc and SetIds, with
 * NeedRebuilWalls.bNeedRebuilWalls set to true during the call and false afterwards.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using Finder;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater.ExternalEventsAndOther
{
    public class RebuildVoidsExternalEventHandler : IExternalEventHandler
    {
        private Document doc;
        private ICollection<ElementId> _elementIds;
        public RebuildVoidsExternalEventHandler()
        {
        }
        public void SetIds(ICollection<ElementId> elementIds)
        {
            _elementIds = elementIds;
        }
        public void SetDoc(Document doc)
        {
            this.doc = doc;
        }
        public void Execute(UIApplication app)
        {
            NeedRebuilWalls.bNeedRebuilWalls = true;
            // The copy throws if SetIds was never called; an empty collection skips the command
            // but still toggles the flag.
            List<ElementId> aliveWallsIds = new List<ElementId>(_elementIds);
            if(aliveWallsIds.Count > 0)
                GetWallsCommand.Run(doc, aliveWallsIds);
            NeedRebuilWalls.bNeedRebuilWalls = false;
        }
        public string GetName()
        {
            return "Subscribe to metanagofiles..';";
        }
    }

}
