// The maker's hidden-string accessor (global class) that the topography tool names its transactions through: the encrypted strings are not shipped, so each key comes back as text.
internal static class MultiLangRekitHelper
{
    internal static string btUGMsDmURrk(int key) => "#" + key;
}
