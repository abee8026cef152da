/// <summary>
/// Pairs a payload object with the ValueKind that says how to read it.
/// </summary>
internal struct TypedValue
{
    public ValueKind Kind;

    public object Payload;
}
