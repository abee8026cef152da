/// <summary>
/// Outcomes a license check can report: valid, expired, validation failure, or unknown.
/// </summary>
internal enum LicenseStatuses
{
    Ok,
    Expired,
    ValidationError,
    Unknown
}
