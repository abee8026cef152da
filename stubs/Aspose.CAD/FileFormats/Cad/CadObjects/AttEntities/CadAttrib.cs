// Stand-in for Aspose.CAD: an attribute of a placed block: its tag and its text.
namespace Aspose.CAD.FileFormats.Cad.CadObjects.AttEntities
{
    public class CadAttrib : CadBaseEntity
    {
        public string DefaultText { get; set; }

        public string DefinitionTagString { get; set; }
    }
}
