// Stand-in for the host (Revit API): the file that a linked element (a CAD link's type) was loaded from.
namespace Autodesk.Revit.DB
{
    public class ExternalFileReference
    {
        /// <summary>Stand-in only: a reference to the file at the path.</summary>
        public ExternalFileReference(ModelPath path)
        {
            _path = path;
        }

        private readonly ModelPath _path;

        public ModelPath GetAbsolutePath() => _path;

        /// <summary>Stand-in only: the load state that GetLinkedFileStatus hands out.</summary>
        public LinkedFileStatus Status { get; set; } = LinkedFileStatus.Loaded;

        public LinkedFileStatus GetLinkedFileStatus() => Status;
    }
}
