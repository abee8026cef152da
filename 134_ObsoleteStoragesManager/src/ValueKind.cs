/// <summary>
/// Kinds of payload a TypedValue carries: null, integer, text or binary.
/// </summary>
internal enum ValueKind : int
{
    Null = 0,
    Integer = 1,
    Text = 2,
    Binary = 3
}
