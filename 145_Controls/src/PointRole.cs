/// <summary>
/// default(PointRole) is Primary.
/// </summary>
internal enum PointRole
{
    Primary = 0,
    Secondary = 1,
    Tertiary = 2,
    Quaternary = 3,
    Quinary = 4,
}
