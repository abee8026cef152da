// The maker's interface texts by number (global class) of the isogypsum tools (ML): the tables are not shipped, so each number comes back as its key text.
internal static class LC
{
    internal static string GetUI(int key) => "#" + key;
}
