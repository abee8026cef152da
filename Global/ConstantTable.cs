// The maker's hidden-constant accessor (global class): the hidden table is not shipped, so each key comes back as its value.
internal static partial class ConstantTable
{
    internal static int GetValue(int key) => key;
}
