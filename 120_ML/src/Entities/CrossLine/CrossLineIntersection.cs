using Autodesk.Revit.DB;

namespace ML.Entities.CrossLine;

/// <summary>
///     Пересечение линии поперечника с развёрткой
/// </summary>
public sealed class CrossLineIntersection
{
    /// <summary>
    /// Both properties may be null, since nothing here requires them to be set.
    /// </summary>
    public ModelCurve? ModelCurve { get; set; }
    public XYZ? Point { get; set; }
}
