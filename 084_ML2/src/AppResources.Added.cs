namespace ML;

/// <summary>
/// The other half of the tools' generated resource accessor: the resources it reads (AppResources.resx).
/// </summary>
internal sealed partial class AppResources
{
    internal static global::System.Resources.ResourceManager ResourceManager
    {
        get
        {
            if (resourceMan == null)
            {
                resourceMan = new global::System.Resources.ResourceManager("ML.AppResources", typeof(AppResources).Assembly);
            }

            return resourceMan;
        }
    }
}
