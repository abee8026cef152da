namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[DebuggerNonUserCode]
internal sealed class ImageResources
{
private static ResourceManager resourceMan;

private static CultureInfo resourceCulture;

internal ImageResources()
{
}

[EditorBrowsable(EditorBrowsableState.Advanced)]
internal static ResourceManager GetResourceManager()
{
	if (resourceMan == null)
	{
		resourceMan = new ResourceManager(StringLookup.Get(726355205), typeof(ImageResources).Assembly);
	}
	return resourceMan;
}

[EditorBrowsable(EditorBrowsableState.Advanced)]
internal static CultureInfo GetResourceCulture()
{
	return resourceCulture;
}

[EditorBrowsable(EditorBrowsableState.Advanced)]
internal static void SetResourceCulture(CultureInfo value)
{
	resourceCulture = value;
}

internal static Bitmap GetBitmapResource1() => (Bitmap)GetResourceManager().GetObject(StringLookup.Get(726355322), resourceCulture);

internal static Bitmap GetBitmapResource2() => (Bitmap)GetResourceManager().GetObject(StringLookup.Get(726355309), resourceCulture);

internal static Bitmap GetBitmapResource3() => (Bitmap)GetResourceManager().GetObject(StringLookup.Get(726355284), resourceCulture);

internal static Bitmap GetBitmapResource4() => (Bitmap)GetResourceManager().GetObject(StringLookup.Get(726355376), resourceCulture);

internal static Bitmap GetBitmapResource5() => (Bitmap)GetResourceManager().GetObject(StringLookup.Get(726355352), resourceCulture);

internal static Bitmap GetBitmapResource6() => (Bitmap)GetResourceManager().GetObject(StringLookup.Get(726355336), resourceCulture);

internal static Bitmap GetBitmapResource7() => (Bitmap)GetResourceManager().GetObject(StringLookup.Get(726355441), resourceCulture);

internal static Bitmap GetBitmapResource8() => (Bitmap)GetResourceManager().GetObject(StringLookup.Get(726355419), resourceCulture);

internal static Bitmap GetBitmapResource9() => (Bitmap)GetResourceManager().GetObject(StringLookup.Get(726355395), resourceCulture);

internal static Icon GetIconResource() => (Icon)GetResourceManager().GetObject(StringLookup.Get(726354469), resourceCulture);

internal static Bitmap GetBitmapResource10() => (Bitmap)GetResourceManager().GetObject(StringLookup.Get(726354459), resourceCulture);

internal static Bitmap GetBitmapResource11() => (Bitmap)GetResourceManager().GetObject(StringLookup.Get(726354439), resourceCulture);

internal static Bitmap GetBitmapResource12() => (Bitmap)GetResourceManager().GetObject(StringLookup.Get(726354542), resourceCulture);

internal static Bitmap GetBitmapResource13() => (Bitmap)GetResourceManager().GetObject(StringLookup.Get(726354521), resourceCulture);

internal static Bitmap GetBitmapResource14() => (Bitmap)GetResourceManager().GetObject(StringLookup.Get(726354620), resourceCulture);

internal static Bitmap GetBitmapResource15() => (Bitmap)GetResourceManager().GetObject(StringLookup.Get(726354595), resourceCulture);

internal static Bitmap GetBitmapResource16() => (Bitmap)GetResourceManager().GetObject(StringLookup.Get(726354579), resourceCulture);

internal static Bitmap GetBitmapResource17() => (Bitmap)GetResourceManager().GetObject(StringLookup.Get(726354681), resourceCulture);

internal static Bitmap GetBitmapResource18() => (Bitmap)GetResourceManager().GetObject(StringLookup.Get(726354659), resourceCulture);

internal static Bitmap GetBitmapResource19() => (Bitmap)GetResourceManager().GetObject(StringLookup.Get(726354645), resourceCulture);

internal static Bitmap GetBitmapResource20() => (Bitmap)GetResourceManager().GetObject(StringLookup.Get(726354745), resourceCulture);
}
