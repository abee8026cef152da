/*
 * Describes Revit ribbon push buttons, one sealed class per button, each supplying the button's
 * identity strings, translated tooltip and description texts, a help link and its icons. Text
 * properties are computed on every read, and the texts shown to users go through the shared
 * translator. Classes that implement IThemeButton pick dark or light icons in UpdateIcon, which
 * their constructor calls with the current theme, and their image properties return whatever
 * UpdateIcon last stored. CreateButton first resolves a file path with one of several resolver
 * types, then passes that path and the descriptor itself to PushButtonBuilder to produce the
 * PushButtonData.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

/// <summary>
/// Theme-aware button whose icons depend on the UI theme at construction time and on any later
/// UpdateIcon call.
/// </summary>
internal sealed class ThemedContextButton : RibbonButtonBase, IThemeButton
{
	/// <summary>
	/// Calling UpdateIcon here fills SmallIcon and LargeIcon before anything reads SmallImage or
	/// LargeImage; without it both auto-properties would stay null until a theme update arrives.
	/// </summary>
	public ThemedContextButton()
	{
		UpdateIcon(UIThemeManager.CurrentTheme);
	}

	public override string AssemblyName => StringDecoder.Decode(1483201434);

	/// <summary>
	/// Expression-bodied, so the translator is fetched and the text translated again on every read,
	/// and a change of language is picked up by the next read.
	/// </summary>
	public override string RevitButtonToolTip => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483201411));

	public override string RevitButtonName => StringDecoder.Decode(1483201455);

	public override string ClassName => StringDecoder.Decode(1483201364);

	public override string GuideID => string.Empty;

	/// <summary>
	/// Returns the backing icon rather than loading a resource, so the value follows the most
	/// recent UpdateIcon call.
	/// </summary>
	public override BitmapImage SmallImage => SmallIcon;

	public override BitmapImage LargeImage => LargeIcon;

	/// <summary>
	/// The setter is public, so code outside the class can also replace the icon, bypassing the
	/// theme choice.
	/// </summary>
	public BitmapImage SmallIcon { get; set; }

	public BitmapImage LargeIcon { get; set; }

	/// <summary>
	/// Stores a small and a large icon as a matched pair for the given theme. Both branches set
	/// both properties, so the pair never mixes themes.
	/// </summary>
	public void UpdateIcon(UITheme theme)
	{
		// Only UITheme.Dark selects the dark set; any other value falls through to the light set.
		if (theme == UITheme.Dark)
		{
			SmallIcon = ResourceImages.ResourceImage135();
			LargeIcon = ResourceImages.ResourceImage136();
			return;
		}
		SmallIcon = ResourceImages.ResourceImage133();
		LargeIcon = ResourceImages.ResourceImage134();
	}

	/// <summary>
	/// A new ContextualHelp object is built on each read, pointing at a decoded URL.
	/// </summary>
	public override ContextualHelp ContextualHelp => new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483201304));

	public override string ToolTipText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483201317));

	public override string LongDescriptionText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483200760));

	public override BitmapImage PreviewImage => null;

	/// <summary>
	/// Uses the same decode key as RevitButtonName, so the folder name and the button name come out
	/// as the same string.
	/// </summary>
	public override string FolderName => StringDecoder.Decode(1483201455);

	/// <summary>
	/// Both parameters are forwarded unchanged, so the defaults of an empty subfolder and
	/// "Environment.dll" apply when the caller omits them.
	/// </summary>
	public override PushButtonData CreateButton(string subFolder = "", string assemblyName = "Environment.dll")
	{
		// The path must be resolved before building, because the builder takes it as an argument
		// alongside this descriptor.
		string path = new AssemblyPathResolver().ResolvePath(this, subFolder, assemblyName);
		return new PushButtonBuilder().BuildPushButton(this, path);
	}
}

/// <summary>
/// Non-themed button: it does not implement IThemeButton, so its icons are fixed and no theme
/// change reaches it.
/// </summary>
internal sealed class PlainButton : RibbonButtonBase
{
	public override string AssemblyName => StringDecoder.Decode(1483188100);

	public override string RevitButtonToolTip => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483188139));

	public override string RevitButtonName => StringDecoder.Decode(1483209854);

	public override string ClassName => StringDecoder.Decode(1483188052);

	public override string GuideID => string.Empty;

	/// <summary>
	/// Asks ResourceImages for the image on every read instead of caching it in a field.
	/// </summary>
	public override BitmapImage SmallImage => ResourceImages.ResourceImage037();

	public override BitmapImage LargeImage => ResourceImages.ResourceImage038();

	public override ContextualHelp ContextualHelp => new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483191277));

	public override string ToolTipText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483188075));

	public override string LongDescriptionText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483187979));

	public override BitmapImage PreviewImage => null;

	/// <summary>
	/// As in ThemedContextButton, the folder name shares its decode key with RevitButtonName.
	/// </summary>
	public override string FolderName => StringDecoder.Decode(1483209854);

	public override PushButtonData CreateButton(string subFolder = "", string assemblyName = "Environment.dll")
	{
		// Uses ResourcePathFinder and passes the caller's subfolder and assembly name through
		// untouched.
		string path = new ResourcePathFinder().ResolvePath(this, subFolder, assemblyName);
		return new PushButtonBuilder().BuildPushButton(this, path);
	}
}

/// <summary>
/// Theme-aware button built the same way as ThemedContextButton, with its own icon resources and
/// strings.
/// </summary>
internal sealed class ThemedButtonB : RibbonButtonBase, IThemeButton
{
	public ThemedButtonB()
	{
		// Sets the initial icons from the theme current at construction, so a button created after
		// a theme switch starts with the matching set.
		UpdateIcon(UIThemeManager.CurrentTheme);
	}

	public override BitmapImage SmallImage => SmallIcon;

	public override BitmapImage LargeImage => LargeIcon;

	public BitmapImage SmallIcon { get; set; }

	public BitmapImage LargeIcon { get; set; }

	/// <summary>
	/// Only Dark selects the dark pair; any other theme value gets the light pair.
	/// </summary>
	public void UpdateIcon(UITheme theme)
	{
		if (theme == UITheme.Dark)
		{
			SmallIcon = ResourceImages.ResourceImage095();
			LargeIcon = ResourceImages.ResourceImage096();
			return;
		}
		SmallIcon = ResourceImages.ResourceImage093();
		LargeIcon = ResourceImages.ResourceImage094();
	}

	public override string AssemblyName => StringDecoder.Decode(1483191403);

	public override string RevitButtonToolTip => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483185950));

	public override string RevitButtonName => StringDecoder.Decode(1483186028);

	public override string ClassName => StringDecoder.Decode(1483191298);

	public override string GuideID => string.Empty;

	public override ContextualHelp ContextualHelp => new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483191806));

	public override string ToolTipText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483191740));

	public override string LongDescriptionText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483191645));

	public override BitmapImage PreviewImage => null;

	/// <summary>
	/// Unlike the earlier classes, the folder name has its own decode key, separate from the
	/// RevitButtonName key.
	/// </summary>
	public override string FolderName => StringDecoder.Decode(1483210235);

	public override PushButtonData CreateButton(string subFolder = "", string assemblyName = "Environment.dll")
	{
		// Resolves through ResourcePathFinder with the caller's arguments unchanged.
		string path = new ResourcePathFinder().ResolvePath(this, subFolder, assemblyName);
		return new PushButtonBuilder().BuildPushButton(this, path);
	}
}

/// <summary>
/// Theme-aware button whose CreateButton ignores the caller's arguments.
/// </summary>
internal sealed class ThemedButtonC : RibbonButtonBase, IThemeButton
{
	public ThemedButtonC()
	{
		UpdateIcon(UIThemeManager.CurrentTheme);
	}

	public override BitmapImage SmallImage => SmallIcon;

	public override BitmapImage LargeImage => LargeIcon;

	public BitmapImage SmallIcon { get; set; }

	public BitmapImage LargeIcon { get; set; }

	public void UpdateIcon(UITheme theme)
	{
		if (theme == UITheme.Dark)
		{
			SmallIcon = ResourceImages.ResourceImage109();
			LargeIcon = ResourceImages.ResourceImage110();
			return;
		}
		SmallIcon = ResourceImages.ResourceImage107();
		LargeIcon = ResourceImages.ResourceImage108();
	}

	public override string AssemblyName => StringDecoder.Decode(1483190578);

	public override string RevitButtonToolTip => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483185566));

	public override string RevitButtonName => StringDecoder.Decode(1483189976);

	public override string ClassName => StringDecoder.Decode(1483189973);

	public override string GuideID => string.Empty;

	public override ContextualHelp ContextualHelp => new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483195120));

	public override string ToolTipText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483190014));

	public override string LongDescriptionText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483189918));

	public override BitmapImage PreviewImage => null;

	/// <summary>
	/// An empty folder name matches the empty subfolder that CreateButton passes to the resolver.
	/// </summary>
	public override string FolderName => string.Empty;

	/// <summary>
	/// Both parameters are accepted to satisfy the override but are never read; a caller cannot
	/// redirect where this button's assembly is looked up.
	/// </summary>
	public override PushButtonData CreateButton(string subFolder = "", string assemblyName = "Environment.dll")
	{
		// AssemblyLocationResolver gets an empty subfolder and a decoded file name instead of the
		// default "Environment.dll".
		string path = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.Decode(1483168793));
		return new PushButtonBuilder().BuildPushButton(this, path);
	}
}

/// <summary>
/// Theme-aware button that resolves its path the same way as ThemedButtonC, with a fixed empty
/// subfolder and decoded file name.
/// </summary>
internal sealed class ThemedButtonD : RibbonButtonBase, IThemeButton
{
	public ThemedButtonD()
	{
		UpdateIcon(UIThemeManager.CurrentTheme);
	}

	public override BitmapImage SmallImage => SmallIcon;

	public override BitmapImage LargeImage => LargeIcon;

	public BitmapImage SmallIcon { get; set; }

	public BitmapImage LargeIcon { get; set; }

	public void UpdateIcon(UITheme theme)
	{
		if (theme == UITheme.Dark)
		{
			SmallIcon = ResourceImages.ResourceImage258();
			LargeIcon = ResourceImages.ResourceImage259();
			return;
		}
		SmallIcon = ResourceImages.ResourceImage256();
		LargeIcon = ResourceImages.ResourceImage257();
	}

	public override string AssemblyName => StringDecoder.Decode(1483178278);

	public override string RevitButtonToolTip => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483194048));

	public override string RevitButtonName => StringDecoder.Decode(1483194095);

	public override string ClassName => StringDecoder.Decode(1483193993);

	public override string GuideID => string.Empty;

	public override ContextualHelp ContextualHelp => new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483178619));

	public override string ToolTipText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483194021));

	public override string LongDescriptionText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483193979));

	public override BitmapImage PreviewImage => null;

	/// <summary>
	/// Empty folder name, consistent with the empty subfolder passed to the resolver below.
	/// </summary>
	public override string FolderName => string.Empty;

	public override PushButtonData CreateButton(string subFolder = "", string assemblyName = "Environment.dll")
	{
		// Ignores subFolder and assemblyName and uses the same decode key for the file name as
		// ThemedButtonC, so both resolve the same file name.
		string path = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.Decode(1483168793));
		return new PushButtonBuilder().BuildPushButton(this, path);
	}
}

/// <summary>
/// Theme-aware button whose CreateButton caps the subfolder before resolving its path.
/// </summary>
internal sealed class ThemedButtonE : RibbonButtonBase, IThemeButton
{
	public ThemedButtonE()
	{
		UpdateIcon(UIThemeManager.CurrentTheme);
	}

	public override BitmapImage SmallImage => SmallIcon;

	public override BitmapImage LargeImage => LargeIcon;

	public BitmapImage SmallIcon { get; set; }

	public BitmapImage LargeIcon { get; set; }

	public void UpdateIcon(UITheme theme)
	{
		if (theme == UITheme.Dark)
		{
			SmallIcon = ResourceImages.ResourceImage219();
			LargeIcon = ResourceImages.ResourceImage220();
			return;
		}
		SmallIcon = ResourceImages.ResourceImage217();
		LargeIcon = ResourceImages.ResourceImage218();
	}

	public override string AssemblyName => StringDecoder.Decode(1483188786);

	public override string RevitButtonToolTip => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483189215));

	public override string RevitButtonName => StringDecoder.Decode(1483189247);

	public override string ClassName => StringDecoder.Decode(1483189146);

	/// <summary>
	/// Uses the same decode key as ClassName, so GuideID and ClassName return the same string.
	/// Other classes here leave GuideID empty.
	/// </summary>
	public override string GuideID => StringDecoder.Decode(1483189146);

	public override ContextualHelp ContextualHelp => new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483199120));

	public override string ToolTipText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483189124));

	public override string LongDescriptionText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483189083));

	public override BitmapImage PreviewImage => null;

	/// <summary>
	/// The folder name has its own decode key, separate from both the name and class keys.
	/// </summary>
	public override string FolderName => StringDecoder.Decode(1483199010);

	public override PushButtonData CreateButton(string subFolder = "", string assemblyName = "Environment.dll")
	{
		ResourcePathFinder finder = new ResourcePathFinder();
		// String.CompareOrdinal compares character codes, so this is an upper bound, not an
		// equality check. Taking "M" as an example bound, "Z" sorts after it and is replaced by
		// "M", while "A" or "M" itself is kept. A null subFolder compares as less than any string,
		// so it is passed through unchanged.
		if (string.CompareOrdinal(subFolder, StringDecoder.Decode(1483168855)) > 0)
		{
			subFolder = StringDecoder.Decode(1483168855);
		}
		// The possibly capped subfolder and the caller's assembly name go to ResourcePathFinder.
		string path = finder.ResolvePath(this, subFolder, assemblyName);
		return new PushButtonBuilder().BuildPushButton(this, path);
	}
}

/// <summary>
/// Theme-aware button whose CreateButton ignores the caller's arguments, like ThemedButtonC and
/// ThemedButtonD.
/// </summary>
internal sealed class ThemedButtonF : RibbonButtonBase, IThemeButton
{
	public ThemedButtonF()
	{
		UpdateIcon(UIThemeManager.CurrentTheme);
	}

	public override BitmapImage SmallImage => SmallIcon;

	public override BitmapImage LargeImage => LargeIcon;

	public BitmapImage SmallIcon { get; set; }

	public BitmapImage LargeIcon { get; set; }

	public void UpdateIcon(UITheme theme)
	{
		if (theme == UITheme.Dark)
		{
			SmallIcon = ResourceImages.ResourceImage167();
			LargeIcon = ResourceImages.ResourceImage168();
			return;
		}
		SmallIcon = ResourceImages.ResourceImage165();
		LargeIcon = ResourceImages.ResourceImage166();
	}

	public override string AssemblyName => StringDecoder.Decode(1483192929);

	public override string RevitButtonToolTip => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483184800));

	public override string RevitButtonName => StringDecoder.Decode(1483192841);

	public override string ClassName => StringDecoder.Decode(1483192893);

	public override string GuideID => string.Empty;

	/// <summary>
	/// Shares its help-URL decode key with ThemedContextButton, so both buttons open the same help
	/// link.
	/// </summary>
	public override ContextualHelp ContextualHelp => new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483201304));

	public override string ToolTipText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483193295));

	public override string LongDescriptionText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483193313));

	public override BitmapImage PreviewImage => null;

	/// <summary>
	/// Empty folder name, consistent with the empty subfolder passed to the resolver in
	/// CreateButton.
	/// </summary>
	public override string FolderName => string.Empty;

	public override PushButtonData CreateButton(string subFolder = "", string assemblyName = "Environment.dll")
	{
		// Same fixed resolver call as ThemedButtonC and ThemedButtonD: the parameters are not
		// read, and the file name comes from the shared decode key.
		string path = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.Decode(1483168793));
		return new PushButtonBuilder().BuildPushButton(this, path);
	}
}

/// <summary>
/// Theme-aware button that resolves its path with the caller's arguments through
/// ResourcePathFinder.
/// </summary>
internal sealed class ThemedButtonG : RibbonButtonBase, IThemeButton
{
	public ThemedButtonG()
	{
		UpdateIcon(UIThemeManager.CurrentTheme);
	}

	public override BitmapImage SmallImage => SmallIcon;

	public override BitmapImage LargeImage => LargeIcon;

	public BitmapImage SmallIcon { get; set; }

	public BitmapImage LargeIcon { get; set; }

	/// <summary>
	/// Dark gets the dark pair and any other theme the light pair; both icons are replaced
	/// together.
	/// </summary>
	public void UpdateIcon(UITheme theme)
	{
		if (theme == UITheme.Dark)
		{
			SmallIcon = ResourceImages.ResourceImage081();
			LargeIcon = ResourceImages.ResourceImage082();
			return;
		}
		SmallIcon = ResourceImages.ResourceImage079();
		LargeIcon = ResourceImages.ResourceImage080();
	}

	public override string AssemblyName => StringDecoder.Decode(1483199476);

	public override string RevitButtonToolTip => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483199457));

	public override string RevitButtonName => StringDecoder.Decode(1483199373);

	public override string ClassName => StringDecoder.Decode(1483199411);

	public override string GuideID => string.Empty;

	public override ContextualHelp ContextualHelp => new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483199323));

	public override string ToolTipText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483199258));

	public override string LongDescriptionText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483199293));

	public override BitmapImage PreviewImage => null;

	/// <summary>
	/// The folder name has its own decode key, separate from RevitButtonName.
	/// </summary>
	public override string FolderName => StringDecoder.Decode(1483198676);

	public override PushButtonData CreateButton(string subFolder = "", string assemblyName = "Environment.dll")
	{
		// Passes subFolder and assemblyName straight through, so callers control where the
		// assembly is looked up.
		string path = new ResourcePathFinder().ResolvePath(this, subFolder, assemblyName);
		return new PushButtonBuilder().BuildPushButton(this, path);
	}
}

/// <summary>
/// Non-themed button with fixed icons, resolving its path from an install directory rather than the
/// resource or assembly-location resolvers.
/// </summary>
internal sealed class PlainButtonB : RibbonButtonBase
{
	public override string AssemblyName => StringDecoder.Decode(1483183786);

	public override string RevitButtonToolTip => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483183700));

	public override string RevitButtonName => StringDecoder.Decode(1483183731);

	public override string ClassName => StringDecoder.Decode(1483183719);

	public override string GuideID => string.Empty;

	/// <summary>
	/// Loaded from ResourceImages on each read; no theme variant exists for this button.
	/// </summary>
	public override BitmapImage SmallImage => ResourceImages.ResourceImage117();

	public override BitmapImage LargeImage => ResourceImages.ResourceImage118();

	public override ContextualHelp ContextualHelp => new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483183653));

	public override string ToolTipText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483184024));

	public override string LongDescriptionText => TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483184062));

	public override BitmapImage PreviewImage => null;

	/// <summary>
	/// The folder name has its own decode key, separate from RevitButtonName.
	/// </summary>
	public override string FolderName => StringDecoder.Decode(1483210115);

	public override PushButtonData CreateButton(string subFolder = "", string assemblyName = "Environment.dll")
	{
		// InstallDirectoryResolver receives the caller's subfolder and assembly name unchanged,
		// then the builder gets the resulting path.
		string path = new InstallDirectoryResolver().ResolvePath(this, subFolder, assemblyName);
		return new PushButtonBuilder().BuildPushButton(this, path);
	}
}
