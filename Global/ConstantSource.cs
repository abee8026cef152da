// The maker's hidden-constant table (global class): the hidden values are not shipped, so each key comes back as its value.
internal static class ConstantSource
{
    internal static double mf(int key) => key;
}
