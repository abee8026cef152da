// Stand-in for the host (Revit API): the host application (version, language, its documents).
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        private int _newFamilyCount;
        private int _newProjectCount;

        public AddInId ActiveAddInId { get; set; } = new AddInId(new System.Guid("6d1f1c2a-0000-4000-8000-000000000082"));

        /// <summary>The angle below which the host takes two directions as the same, in radians (0.1 degree).</summary>
        public double AngleTolerance => 0.00174532925199433;

        /// <summary>Stand-in only: the rendering assets the host ships.</summary>
        public IList<Asset> Assets { get; } = new List<Asset>();

        /// <summary>The background colour of the host's views (white, as the host's default).</summary>
        public Color BackgroundColor { get; set; } = new Color(255, 255, 255);

        public Autodesk.Revit.Creation.Application Create { get; } = new Autodesk.Revit.Creation.Application();
        public event System.EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs> DocumentChanged;

        public event System.EventHandler<Autodesk.Revit.DB.Events.DocumentClosingEventArgs> DocumentClosing;

        public IList<Document> Documents { get; } = new List<Document>();

        public event System.EventHandler<Autodesk.Revit.DB.Events.DocumentSynchronizedWithCentralEventArgs> DocumentSynchronizedWithCentral;

        public event System.EventHandler<Autodesk.Revit.DB.Events.DocumentSynchronizingWithCentralEventArgs> DocumentSynchronizingWithCentral;
        public event System.EventHandler<Autodesk.Revit.DB.Events.FailuresProcessingEventArgs> FailuresProcessing;

        public event System.EventHandler<Autodesk.Revit.DB.Events.FamilyLoadedIntoDocumentEventArgs> FamilyLoadedIntoDocument;

        /// <summary>The folder of the family templates (none here).</summary>
        public string FamilyTemplatePath { get; set; } = string.Empty;

        public IList<Asset> GetAssets(AssetType assetType) => Assets;

        public static FailureDefinitionRegistry GetFailureDefinitionRegistry() => new FailureDefinitionRegistry();

        /// <summary>The session's application object stays valid for the whole session.</summary>
        public bool IsValidObject => true;

        public LanguageType Language { get; set; } = LanguageType.English_USA;

        /// <summary>Opens a new family document from a template file; like the host's, it is titled FamilyN, N counting the session's new families, and its active view is the template's plan view.</summary>
        public Document NewFamilyDocument(string templateFileName)
        {
            if (string.IsNullOrEmpty(templateFileName) || !System.IO.File.Exists(templateFileName))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The family template " + templateFileName + " does not exist.");
            string title = "Family" + (++_newFamilyCount);
            var document = new Document(this) { IsFamilyDocument = true, Title = title, OwnerFamily = new Family { Name = title } };
            document.ActiveView = document.AddElement(new ViewPlan { Name = "Ref. Level" });
            Documents.Add(document);
            return document;
        }

        /// <summary>A new, empty project document.</summary>
        public Document NewProjectDocument(UnitSystem unitSystem)
        {
            var document = new Document(this) { Title = "Project" + (++_newProjectCount) };
            Documents.Add(document);
            return document;
        }

        /// <summary>Opens a document saved to a file (the stand-in's file holds the document's title); a family file (.rfa) opens as a family document. A document already open from that file is handed back.</summary>
        public Document OpenDocumentFile(string modelPath)
        {
            if (string.IsNullOrEmpty(modelPath) || !System.IO.File.Exists(modelPath))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The file " + modelPath + " does not exist.");
            var open = Documents.FirstOrDefault(d => d.PathName == modelPath && !d.IsClosed);
            if (open != null)
                return open;
            string title = System.IO.File.ReadAllText(modelPath);
            bool isFamily = string.Equals(System.IO.Path.GetExtension(modelPath), ".rfa", System.StringComparison.OrdinalIgnoreCase);
            var document = new Document(this) { Title = title, PathName = modelPath, IsFamilyDocument = isFamily, OwnerFamily = isFamily ? new Family { Name = title } : null };
            Documents.Add(document);
            return document;
        }

        /// <summary>Stand-in only: raises DocumentClosing, as the host does before it closes a document.</summary>
        public void RaiseDocumentClosing(Document document) => DocumentClosing?.Invoke(this, new Autodesk.Revit.DB.Events.DocumentClosingEventArgs(document));

        /// <summary>Stand-in only: raises FamilyLoadedIntoDocument, as the host does after a family file is loaded into a document.</summary>
        public void RaiseFamilyLoadedIntoDocument(Document document, string familyName, string familyPath) =>
            FamilyLoadedIntoDocument?.Invoke(this, new Autodesk.Revit.DB.Events.FamilyLoadedIntoDocumentEventArgs(document, familyName, familyPath));

        public DefinitionFile OpenSharedParameterFile() => string.IsNullOrEmpty(SharedParametersFilename) || !System.IO.File.Exists(SharedParametersFilename) ? null : DefinitionFile.Open(SharedParametersFilename);
        /// <summary>Stand-in only: raises FailuresProcessing with the given failures, as the host does when a transaction commits.</summary>
        public FailureProcessingResult RaiseFailuresProcessing(FailuresAccessor accessor)
        {
            var args = new Autodesk.Revit.DB.Events.FailuresProcessingEventArgs(accessor);
            FailuresProcessing?.Invoke(this, args);
            return args.GetProcessingResult();
        }
        public string PointCloudsRootPath { get; set; } = string.Empty;

        public string SharedParametersFilename { get; set; } = string.Empty;

        private string _recordingJournalFilename;

        /// <summary>The journal the session records into; the stand-in keeps an empty one in the temp folder.</summary>
        public string RecordingJournalFilename
        {
            get
            {
                if (_recordingJournalFilename == null)
                {
                    _recordingJournalFilename = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "journal." + System.Diagnostics.Process.GetCurrentProcess().Id + ".txt");
                    System.IO.File.AppendAllText(_recordingJournalFilename, string.Empty);
                }
                return _recordingJournalFilename;
            }
            set => _recordingJournalFilename = value;
        }
        public double ShortCurveTolerance => 0.00256026455729167;
        public string Username { get; set; } = System.Environment.UserName;

        public string VersionBuild { get; set; } = "25.0.0.0";

        public string VersionName { get; set; } = "Autodesk Revit 2025";

        public string VersionNumber { get; set; } = "2025";
    }
}
