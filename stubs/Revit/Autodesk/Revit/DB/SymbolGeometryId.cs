// Stand-in for the host (Revit API): the id of the symbol whose geometry a geometry instance places.
namespace Autodesk.Revit.DB
{
    public class SymbolGeometryId
    {
        internal SymbolGeometryId(ElementId symbolId)
        {
            SymbolId = symbolId;
        }

        public ElementId SymbolId { get; }
    }
}
