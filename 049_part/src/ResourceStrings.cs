using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[DebuggerNonUserCode]
internal sealed class ResourceStrings
{
	internal ResourceStrings()
	{
	}

	internal static ResourceManager GetResourceManager()
	{
		if (ResourceStrings.resourceManager == null)
		{
			ResourceStrings.resourceManager = new ResourceManager(CallerProbe.GetString(440008453), typeof(ResourceStrings).Assembly);
		}
		return ResourceStrings.resourceManager;
	}

	internal static CultureInfo GetResourceCulture()
	{
		return ResourceStrings.resourceCulture;
	}

	internal static void SetResourceCulture(CultureInfo value)
	{
		ResourceStrings.resourceCulture = value;
	}

	private static ResourceManager resourceManager;

	private static CultureInfo resourceCulture;
}
