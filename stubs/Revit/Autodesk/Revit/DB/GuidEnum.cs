// Stand-in for the host (Revit API): an id that is a GUID (the base of failure definition ids).

namespace Autodesk.Revit.DB
{
    public class GuidEnum
    {
        public GuidEnum(System.Guid guid)
        {
            Guid = guid;
        }

        public override bool Equals(object obj) => obj is GuidEnum other && other.GetType() == GetType() && other.Guid == Guid;

        public override int GetHashCode() => Guid.GetHashCode();

        public System.Guid Guid { get; }
    }
}
