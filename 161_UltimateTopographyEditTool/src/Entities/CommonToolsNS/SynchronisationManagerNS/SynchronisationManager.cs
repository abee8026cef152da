using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SynchronisationManagerNS
{
    /// <summary>
    /// Follows the host's synchronisation with central: the mode is on from the synchronizing event
    /// until the synchronized event.
    /// </summary>
    internal class SynchronisationManager : ISynchronisationManager
    {
        private bool _isInSynchronisationMode;

        public void Init(UIControlledApplication uiControlledApplication)
        {
            uiControlledApplication.ControlledApplication.DocumentSynchronizingWithCentral += (_, _) => _isInSynchronisationMode = true;
            uiControlledApplication.ControlledApplication.DocumentSynchronizedWithCentral += (_, _) => _isInSynchronisationMode = false;
        }

        public bool IsInSynchronisationMode() => _isInSynchronisationMode;
    }
}
