namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// A plain holder of tolerance, angle tolerance and offset values. The setters do not check ranges.
/// </summary>
internal sealed class PointOffset : IToleranceSettings {
    private double tolerance;
    private double angleTolerance;
    private double offset;
    public PointOffset() { }
    public double Tolerance {
        get {
            return tolerance;
        }
        set {
            tolerance = value;
        }
    }
    public double AngleTolerance {
        get {
            return angleTolerance;
        }
        set {
            angleTolerance = value;
        }
    }
    public double Offset {
        get {
            return offset;
        }
        set {
            offset = value;
        }
    }
}
