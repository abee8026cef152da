// The maker's hidden-number table (global class): the hidden table is not shipped, so each key comes back as its value.
internal static class SerializedArrays
{
    internal static double GetDouble(int key) => key;
}
