using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
/// <summary>
/// This class provide static members which will be used to check that synchronisation with central is finished at particulate moment
/// </summary>

namespace PasteRailing.SynchronisationManagerNS {
  /// <summary>
  /// Tracks whether a sync with central is in progress so the updaters can skip their work during
  /// it.
  /// </summary>
  public class SynchronisationManager {
    /// <summary>
    /// Used to indicate which revit is in process on back end on synchronisation with the central file.
    /// </summary>
    static public bool IsSynchronisationActive { get; set; }
    /// <summary>
    /// Subscribes to the synchronisation with central events
    /// </summary>
    /// <param name="uiControlledApplication"></param>
    static public void Register(UIControlledApplication uiControlledApplication) {
      // The flag is static and shared by all open documents, so a sync of any document pauses
      // updaters for every document.
      uiControlledApplication.ControlledApplication.DocumentSynchronizingWithCentral += OnSynchronizingWithCentral;
      uiControlledApplication.ControlledApplication.DocumentSynchronizedWithCentral += OnSynchronizedWithCentral;
    }

    static private void OnSynchronizedWithCentral(object sender, DocumentSynchronizedWithCentralEventArgs arg) {
      IsSynchronisationActive = false;
    }

    static private void OnSynchronizingWithCentral(object sender, DocumentSynchronizingWithCentralEventArgs arg) {
      IsSynchronisationActive = true;
    }

    /// <summary>
    /// Must remove the same handlers that Register added, or they stay attached after shutdown.
    /// </summary>
    static public void UnRegister(UIControlledApplication uiControlledApplication) {
      uiControlledApplication.ControlledApplication.DocumentSynchronizingWithCentral -= OnSynchronizingWithCentral;
      uiControlledApplication.ControlledApplication.DocumentSynchronizedWithCentral -= OnSynchronizedWithCentral;
    }
  }
}
