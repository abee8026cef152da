/// <summary>
/// Entities is 0, which makes it the default value.
/// </summary>
internal enum CadElementKind
{
    Entities = 0,
    Blocks = 1,
}
