// Stand-in for Aspose.CAD: a block definition: its name and the entities it is drawn with.
namespace Aspose.CAD.FileFormats.Cad.CadObjects
{
    public class CadBlockEntity : CadBaseEntity
    {
        public CadBaseEntity[] Entities { get; set; } = new CadBaseEntity[0];

        public string Name { get; set; }
    }
}
