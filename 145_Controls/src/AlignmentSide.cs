/// <summary>
/// default(AlignmentSide) is Left.
/// </summary>
internal enum AlignmentSide
{
    Left = 0,
    Right = 1,
}
