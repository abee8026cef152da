// Stand-in for the host (Revit API): the identifier of a unit, spec or symbol, held as its text.
namespace Autodesk.Revit.DB
{
    public class ForgeTypeId
    {
        public ForgeTypeId() : this(string.Empty) { }

        public ForgeTypeId(string typeId)
        {
            TypeId = typeId;
        }

        public override bool Equals(object obj) => obj is ForgeTypeId other && other.TypeId == TypeId;

        public override int GetHashCode() => (TypeId ?? string.Empty).GetHashCode();

        public string TypeId { get; }
    }
}
