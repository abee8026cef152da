namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
/// <summary>
/// Entities is 0, which makes it the default value.
/// </summary>
internal enum CadElementKind
{
    Entities = 0,
    Blocks = 1,
}
