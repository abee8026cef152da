// Stand-in for the host (Revit API): a curtain system laid on faces, held as an element.
namespace Autodesk.Revit.DB
{
    public class CurtainSystem : HostObject
    {
        /// <summary>Stand-in only: the faces the system was laid on.</summary>
        public FaceArray Faces { get; internal set; }
    }
}
