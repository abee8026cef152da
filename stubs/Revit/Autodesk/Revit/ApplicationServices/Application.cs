// Stand-in for the host (Revit API): the host application (version, language, its documents).
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public event System.EventHandler<Autodesk.Revit.DB.Events.DocumentChangedEventArgs> DocumentChanged;

        public event System.EventHandler<Autodesk.Revit.DB.Events.FailuresProcessingEventArgs> FailuresProcessing;

        public IList<Document> Documents { get; } = new List<Document>();

        public LanguageType Language { get; set; } = LanguageType.English_USA;

        public Document NewFamilyDocument(string templateFileName) => new Document(this) { IsFamilyDocument = true, PathName = templateFileName };

        public double ShortCurveTolerance => 1.0 / 384;

        public string Username { get; set; } = System.Environment.UserName;

        public string VersionBuild { get; set; } = "25.0.0.0";

        public string VersionName { get; set; } = "Autodesk Revit 2025";

        public string VersionNumber { get; set; } = "2025";
    }
}
