/// <summary>
/// default(BoundKind) is Min.
/// </summary>
internal enum BoundKind
{
    Min = 0,
    Max = 1,
}
