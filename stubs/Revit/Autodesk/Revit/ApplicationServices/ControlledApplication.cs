// Stand-in for the host (Revit API): the host application as an application sees it at startup.
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public class ControlledApplication
    {
        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized;

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;

        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;

        public event EventHandler<DocumentClosedEventArgs> DocumentClosed;

        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated;

        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;

        public event EventHandler<DocumentSavingEventArgs> DocumentSaving;

        public event EventHandler<DocumentSavingAsEventArgs> DocumentSavingAs;

        public event EventHandler<DocumentSynchronizedWithCentralEventArgs> DocumentSynchronizedWithCentral;

        public event EventHandler<DocumentSynchronizingWithCentralEventArgs> DocumentSynchronizingWithCentral;

        public event EventHandler<FamilyLoadedIntoDocumentEventArgs> FamilyLoadedIntoDocument;

        public event EventHandler<FailuresProcessingEventArgs> FailuresProcessing;

        public LanguageType Language { get; set; } = LanguageType.English_USA;

        /// <summary>Stand-in only: raises FamilyLoadedIntoDocument, as the host does after a family file is loaded into a document.</summary>
        public void RaiseFamilyLoadedIntoDocument(Document document, string familyName, string familyPath) => FamilyLoadedIntoDocument?.Invoke(this, new FamilyLoadedIntoDocumentEventArgs(document, familyName, familyPath));

        /// <summary>Stand-in only: raises DocumentClosing, as the host does before it closes a document.</summary>
        public void RaiseDocumentClosing(Document document) => DocumentClosing?.Invoke(this, new DocumentClosingEventArgs(document));

        /// <summary>Stand-in only: raises DocumentCreated, as the host does after a new project.</summary>
        public void RaiseDocumentCreated(Document document) => DocumentCreated?.Invoke(this, new DocumentCreatedEventArgs(document));

        /// <summary>Stand-in only: the host has opened a document and tells the DocumentOpened handlers.</summary>
        public void RaiseDocumentOpened(Document document) => DocumentOpened?.Invoke(this, new DocumentOpenedEventArgs(document));

        /// <summary>Stand-in only: raises the two sync events around a sync with central.</summary>
        public void RaiseSynchronizing(Document document, bool finished)
        {
            if (finished)
                DocumentSynchronizedWithCentral?.Invoke(this, new DocumentSynchronizedWithCentralEventArgs(document));
            else
                DocumentSynchronizingWithCentral?.Invoke(this, new DocumentSynchronizingWithCentralEventArgs(document));
        }

        /// <summary>Stand-in only: the handlers subscribed now, per event name.</summary>
        public int SubscriberCount(string eventName)
        {
            switch (eventName)
            {
                case nameof(ApplicationInitialized): return ApplicationInitialized?.GetInvocationList().Length ?? 0;
                case nameof(DocumentChanged): return DocumentChanged?.GetInvocationList().Length ?? 0;
                case nameof(DocumentClosed): return DocumentClosed?.GetInvocationList().Length ?? 0;
                case nameof(DocumentCreated): return DocumentCreated?.GetInvocationList().Length ?? 0;
                case nameof(DocumentOpened): return DocumentOpened?.GetInvocationList().Length ?? 0;
                case nameof(DocumentSaving): return DocumentSaving?.GetInvocationList().Length ?? 0;
                case nameof(DocumentSavingAs): return DocumentSavingAs?.GetInvocationList().Length ?? 0;
                case nameof(FailuresProcessing): return FailuresProcessing?.GetInvocationList().Length ?? 0;
                case nameof(FamilyLoadedIntoDocument): return FamilyLoadedIntoDocument?.GetInvocationList().Length ?? 0;
                default: return 0;
            }
        }

        public string VersionBuild { get; set; } = "25.0.0.0";

        public string VersionName { get; set; } = "Autodesk Revit 2025";

        public string VersionNumber { get; set; } = "2025";
    }
}
