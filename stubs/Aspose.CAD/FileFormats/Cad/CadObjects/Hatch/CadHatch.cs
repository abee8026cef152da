// Stand-in for Aspose.CAD: a hatch entity (its pattern is not read).
namespace Aspose.CAD.FileFormats.Cad.CadObjects.Hatch
{
    public class CadHatch : CadBaseEntity
    {
    }
}
