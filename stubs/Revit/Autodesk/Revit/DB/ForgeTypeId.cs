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

        public string TypeId { get; }
    }
}
