// Stand-in for Aspose.CAD: a wipeout entity (its outline is not read).
namespace Aspose.CAD.FileFormats.Cad.CadObjects.Wipeout
{
    public class CadWipeout : CadBaseEntity
    {
    }
}
