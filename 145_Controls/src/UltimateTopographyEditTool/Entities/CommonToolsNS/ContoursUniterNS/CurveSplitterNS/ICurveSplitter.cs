using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.CurveSplitterNS;
/// <summary>
/// Provides autonomy for different ways (low level api / Ribbon gui) of splitting method.
/// </summary>
public interface ICurveSplitter
{
    /// <summary>
    /// Splits a curve by a single point.
    /// </summary>
    /// <param name="curve">The curve to be split.</param>
    /// <param name="point">The single point.</param>
    /// <returns>Curve in a list.</returns>
    IList<Curve> Split(Curve curve, XYZ point);

    /// <summary>
    /// Splits a curve by two different points.
    /// </summary>
    /// <param name="curve">The curve to be split.</param>
    /// <param name="firstPoint">The first point.</param>
    /// <param name="secondPoint">The second point.</param>
    /// <returns>Curve in a list.</returns>
    IList<Curve> Split(Curve curve, XYZ firstPoint, XYZ secondPoint);
}
