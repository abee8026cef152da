// Stand-in for the host (Revit API): the host application as an application sees it at startup.
namespace Autodesk.Revit.ApplicationServices
{
    public class ControlledApplication
    {
        public LanguageType Language { get; set; } = LanguageType.English_USA;

        public string VersionBuild { get; set; } = "25.0.0.0";

        public string VersionName { get; set; } = "Autodesk Revit 2025";

        public string VersionNumber { get; set; } = "2025";
    }
}
