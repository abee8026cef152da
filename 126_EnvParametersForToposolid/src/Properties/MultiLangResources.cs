using System.Resources;

namespace EnvParametersForToposolid.Properties
{
    /// <summary>
    /// The built-in texts, used when no multilingual file sits beside the add-in.
    /// </summary>
    internal static class MultiLangResources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager =>
            resourceManager ?? (resourceManager = new ResourceManager("EnvParametersForToposolid.Properties.MultiLangResources", typeof(MultiLangResources).Assembly));
    }
}
