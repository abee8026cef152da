// Stand-in for the host (Revit API): the host application as an application sees it at startup.
namespace Autodesk.Revit.ApplicationServices
{
    public class ControlledApplication
    {
        public event System.EventHandler<Autodesk.Revit.DB.Events.DocumentCreatedEventArgs> DocumentCreated;
        public event System.EventHandler<Autodesk.Revit.DB.Events.DocumentOpenedEventArgs> DocumentOpened;
        public event System.EventHandler<Autodesk.Revit.DB.Events.DocumentSynchronizedWithCentralEventArgs> DocumentSynchronizedWithCentral;
        public event System.EventHandler<Autodesk.Revit.DB.Events.DocumentSynchronizingWithCentralEventArgs> DocumentSynchronizingWithCentral;
        public LanguageType Language { get; set; } = LanguageType.English_USA;

        /// <summary>Stand-in only: raises DocumentCreated, as the host does after a new project.</summary>
        public void RaiseDocumentCreated(Autodesk.Revit.DB.Document document) => DocumentCreated?.Invoke(this, new Autodesk.Revit.DB.Events.DocumentCreatedEventArgs(document));
        /// <summary>Stand-in only: raises DocumentOpened, as the host does after a document opens.</summary>
        public void RaiseDocumentOpened(Autodesk.Revit.DB.Document document) => DocumentOpened?.Invoke(this, new Autodesk.Revit.DB.Events.DocumentOpenedEventArgs(document));
        /// <summary>Stand-in only: raises the two sync events around a sync with central.</summary>
        public void RaiseSynchronizing(Autodesk.Revit.DB.Document document, bool finished)
        {
            if (finished)
                DocumentSynchronizedWithCentral?.Invoke(this, new Autodesk.Revit.DB.Events.DocumentSynchronizedWithCentralEventArgs(document));
            else
                DocumentSynchronizingWithCentral?.Invoke(this, new Autodesk.Revit.DB.Events.DocumentSynchronizingWithCentralEventArgs(document));
        }
        public string VersionBuild { get; set; } = "25.0.0.0";

        public string VersionName { get; set; } = "Autodesk Revit 2025";

        public string VersionNumber { get; set; } = "2025";
    }
}
