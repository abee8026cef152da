using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

internal interface IBbsResolver
{
    /// <summary>
    /// The count argument is nullable, so callers may leave it unset.
    /// </summary>
    IPointTransformer ResolveBbs(Element p0, int? p1);
}
