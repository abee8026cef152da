// The maker's hidden-number table (global class): the hidden table is not shipped, so each key comes back as its value.
internal static partial class NumericTable
{
    internal static int GetInt32(int key) => key;

    internal static float GetSingle(int key) => key;
}
