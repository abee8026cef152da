using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

[CompilerGenerated]
[DebuggerNonUserCode]
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
internal sealed class LocalizedResources
{
	private static ResourceManager resourceMan;

	private static CultureInfo resourceCulture;

	internal LocalizedResources()
	{
	}
}
