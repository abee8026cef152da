using System;
using Autodesk.Revit.UI;

namespace WallCastCreator
{
    /// <summary>
    /// The wall cast creator as the loader starts it: at startup it sets up the wall updater that
    /// watches the walls carrying the cast schema, and the external event that rebuilds the casts of
    /// the pending walls; at shutdown it resets the updater.
    /// </summary>
    public class WallCastCreatorApplication : IExternalApplication
    {
        private WallUpdater _wallUpdater;

        /// <summary>
        /// A failure to set up the updater is reported as Failed, so the loader goes on with the
        /// other applications.
        /// </summary>
        public Result OnStartup(UIControlledApplication application)
        {
            WallEditEventHandler.ExternalEvent = ExternalEvent.Create(new WallEditEventHandler());
            try
            {
                _wallUpdater = new WallUpdater(application);
            }
            catch (Exception)
            {
                return Result.Failed;
            }

            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            _wallUpdater?.Reset();
            _wallUpdater = null;
            return Result.Succeeded;
        }
    }
}
