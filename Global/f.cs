// The maker's hidden-string accessor (global class) of 115's language resources: the encrypted strings are not shipped, so each key comes back as text.
internal static class f
{
    internal static string a(int key) => "#" + key;

    /// <summary>
    /// The accessor 101's InsertCivilData files name as f.S.A (their "using f.S;" is an alias of A): each key comes
    /// back as text too.
    /// </summary>
    internal static class S
    {
        internal static class A
        {
            internal static string ie(int key) => "#" + key;
        }
    }
}
