// Stand-in for the host (Revit API): the host application (version, language, its documents).
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        /// <summary>Stand-in only: the rendering assets the host ships.</summary>
        public IList<Asset> Assets { get; } = new List<Asset>();

        public IList<Document> Documents { get; } = new List<Document>();

        public IList<Asset> GetAssets(AssetType assetType) => Assets;

        public LanguageType Language { get; set; } = LanguageType.English_USA;

        public string Username { get; set; } = System.Environment.UserName;

        public string VersionBuild { get; set; } = "25.0.0.0";

        public string VersionName { get; set; } = "Autodesk Revit 2025";

        public string VersionNumber { get; set; } = "2025";
    }
}
