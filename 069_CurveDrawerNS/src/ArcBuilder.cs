/*
 * Stores two points, a transform and two optional numbers, set once in the constructor and
 * readonly afterwards.
 */
using DB = Autodesk.Revit.DB;

internal sealed class ArcBuilder
{
    private readonly DB.XYZ startPoint;
    private readonly DB.XYZ endPoint;
    private readonly DB.Transform transform;
    /// <summary>
    /// Nullable, so either number may be absent.
    /// </summary>
    private readonly double? firstValue;
    private readonly double? secondValue;

    public ArcBuilder(DB.XYZ startPoint, DB.XYZ endPoint, DB.Transform transform, double? firstValue, double? secondValue)
    {
        this.startPoint = startPoint;
        this.endPoint = endPoint;
        this.transform = transform;
        this.firstValue = firstValue;
        this.secondValue = secondValue;
    }
}
