// Stand-in for the host (Revit API): the path of a model or linked file.
namespace Autodesk.Revit.DB
{
    public class ModelPath
    {
        public ModelPath(string path)
        {
            Path = path;
        }

        /// <summary>Stand-in only: the path as the user sees it.</summary>
        public string Path { get; }
    }
}
