// Stand-in for Aspose.CAD: how a drawing is scaled onto a picture.
namespace Aspose.CAD.FileFormats.Cad
{
    public enum ScaleType
    {
        ShrinkToFit,
        GrowToFit,
        CenterToFit,
        None,
    }
}
