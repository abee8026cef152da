// Stand-in for Aspose.CAD: a placed block (an INSERT): the block's name and its insertion point.
namespace Aspose.CAD.FileFormats.Cad.CadObjects
{
    public class CadInsertObject : CadBaseEntity
    {
        public Cad3DPoint InsertionPoint { get; set; }

        public string Name { get; set; }

        public string OriginalBlockName { get; set; }
    }
}
