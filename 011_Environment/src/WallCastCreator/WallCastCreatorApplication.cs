using Autodesk.Revit.UI;

namespace WallCastCreator
{
    /// <summary>
    /// The wall cast creator's application: starting it creates the wall updater of 152_Common, which
    /// listens for base offset changes of walls that carry the wall schema for the whole session;
    /// shutting it down removes that updater.
    /// </summary>
    public class WallCastCreatorApplication : IExternalApplication
    {
        private WallUpdater _wallUpdater;

        public Result OnStartup(UIControlledApplication application)
        {
            _wallUpdater = new WallUpdater(application);
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            _wallUpdater?.Reset();
            return Result.Succeeded;
        }
    }
}
