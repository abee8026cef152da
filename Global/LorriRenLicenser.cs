using System;

// The maker's licence check of the floor isogypsum generator (global class): no licence server or key is here, so it always refuses and the
// application goes no further.
internal static class LorriRenLicenser
{
    internal static void Validate()
    {
        throw new UnauthorizedAccessException("No valid licence for the floor isogypsum generator.");
    }
}
