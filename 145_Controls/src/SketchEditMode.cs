namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// default(SketchEditMode) is Undefined.
/// </summary>
internal enum SketchEditMode
{
    Undefined = 0,
    ReconsiderSketch = 1,
    EditSketch = 2,
    EditType = 3,
}
