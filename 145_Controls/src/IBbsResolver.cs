using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IBbsResolver
{
    /// <summary>
    /// The count argument is nullable, so callers may leave it unset.
    /// </summary>
    IPointTransformer ResolveBbs(Element p0, int? p1);
}
