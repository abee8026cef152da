// Stand-in for the host (Revit API): the type of a point cloud, naming its file and the engine that reads it.
namespace Autodesk.Revit.DB
{
    public class PointCloudType : ElementType
    {
        public string EngineIdentifier { get; set; } = "Autodesk.PointCloud.Engine";

        public ModelPath GetPath() => new ModelPath(Path ?? string.Empty);

        /// <summary>Stand-in only: the file of the cloud, as GetPath hands it out.</summary>
        public string Path { get; set; }

        public double Scale { get; set; } = 1.0;
    }
}
