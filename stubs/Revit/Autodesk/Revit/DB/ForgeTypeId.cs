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

        /// <summary>The same id whatever its version (the part before the last '-').</summary>
        public bool NameEquals(ForgeTypeId other) => other != null && Name(TypeId) == Name(other.TypeId);

        private static string Name(string typeId) => typeId != null && typeId.LastIndexOf('-') > 0 ? typeId.Substring(0, typeId.LastIndexOf('-')) : typeId;

        public string TypeId { get; }
    }
}
