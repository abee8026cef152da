// Stand-in for the host (Revit API): the host application (version, language, its documents).
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public Autodesk.Revit.Creation.Application Create { get; } = new Autodesk.Revit.Creation.Application();

        public IList<Document> Documents { get; } = new List<Document>();

        public LanguageType Language { get; set; } = LanguageType.English_USA;

        public string PointCloudsRootPath { get; set; } = string.Empty;

        public string Username { get; set; } = System.Environment.UserName;

        public string VersionBuild { get; set; } = "25.0.0.0";

        public string VersionName { get; set; } = "Autodesk Revit 2025";

        public string VersionNumber { get; set; } = "2025";
    }
}
