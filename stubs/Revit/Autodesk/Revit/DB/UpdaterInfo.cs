// Stand-in for the host (Revit API): what the register tells of one registered updater.
namespace Autodesk.Revit.DB
{
    public class UpdaterInfo
    {
        internal UpdaterInfo(IUpdater updater)
        {
            UpdaterName = updater.GetUpdaterName();
            AdditionalInformation = updater.GetAdditionalInformation();
        }

        public string UpdaterName { get; }

        public string AdditionalInformation { get; }
    }
}
