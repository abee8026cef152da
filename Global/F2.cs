// The maker's hidden-string fields (global class) that the import list's progress window reads: the encrypted strings are not shipped, so each comes back as its key.
internal static class F2
{
    internal static string f98257359 => "#98257359";

    internal static string f98257377 => "#98257377";

    internal static string f98262907 => "#98262907";
}
