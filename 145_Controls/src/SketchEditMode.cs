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
