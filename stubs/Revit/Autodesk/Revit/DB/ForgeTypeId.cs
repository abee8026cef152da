// Stand-in for the host (Revit API): an id of a spec or group type.
namespace Autodesk.Revit.DB
{
    public class ForgeTypeId
    {
        public ForgeTypeId(string typeId)
        {
            TypeId = typeId;
        }
        public override bool Equals(object obj) => obj is ForgeTypeId other && other.TypeId == TypeId;
        public override int GetHashCode() => (TypeId ?? string.Empty).GetHashCode();
        public string TypeId { get; }
    }
}
