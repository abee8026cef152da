namespace TestTreeApp.Common
{
    /// <summary>
    /// The tool's resource texts: the resources are not shipped, so each key comes back as text.
    /// </summary>
    public static class Utils
    {
        public static string GetResourceString(string key) => key;
    }
}
