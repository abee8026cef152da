using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Resources;

namespace My; // 110's own resource accessor: other parts hold global classes named LocalizedStrings

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode]
[HideModuleName]
[StandardModule]
internal sealed class LocalizedStrings
{
	internal static ResourceManager GetResourceManager()
	{
		if (object.ReferenceEquals(manager, null))
		{
			manager = new ResourceManager(StringLookup.ak(2141682105), typeof(LocalizedStrings).Assembly);
		}
		return manager;
	}

	internal static CultureInfo GetResourceCulture()
	{
		return resourceCulture;
	}

	internal static void SetResourceCulture(CultureInfo u)
	{
		resourceCulture = u;
	}

	private static ResourceManager manager;

	private static CultureInfo resourceCulture;
}
