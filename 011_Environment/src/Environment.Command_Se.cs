using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

/// <summary>
/// Theme-aware button that registers itself in the caller's button map so its icons can be updated
/// later.
/// </summary>
internal sealed class ThemedRegisteredButton : RibbonButtonBase, IThemeButton {
	private BitmapImage _smallIcon;

	private BitmapImage _largeIcon;

	/// <summary>
	/// Dictionary.Add throws if this instance is already a key; the ribbon item starts as null and
	/// is filled in after the button exists.
	/// </summary>
	public ThemedRegisteredButton(ref Dictionary<IThemeButton, RibbonItem> buttons) {
		// Registration happens before the icons are set, so the entry exists even if icon loading
		// throws.
		buttons.Add(this, null);
		UpdateIcon(UIThemeManager.CurrentTheme);
	}

	public BitmapImage SmallIcon {
		get {
			return _smallIcon;
		}
		set {
			_smallIcon = value;
		}
	}

	public BitmapImage LargeIcon {
		get {
			return _largeIcon;
		}
		set {
			_largeIcon = value;
		}
	}

	public BitmapImage SmallImage {
		get {
			return SmallIcon;
		}
	}

	public BitmapImage LargeImage {
		get {
			return LargeIcon;
		}
	}

	/// <summary>
	/// Dark selects the second pair of resources; any other theme selects the first.
	/// </summary>
	public void UpdateIcon(UITheme theme) {
		if (theme == UITheme.Dark) {
			SmallIcon = Environment.ResourceImages.ResourceImage051();
			LargeIcon = Environment.ResourceImages.ResourceImage052();
		}
		else {
			SmallIcon = Environment.ResourceImages.ResourceImage053();
			LargeIcon = Environment.ResourceImages.ResourceImage054();
		}
	}

	public string ButtonText {
		get {
			return StringDecoder.Decode(1483168793);
		}
	}

	public string Description {
		get {
			return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483181898));
		}
	}

	public string RevitButtonName {
		get {
			return StringDecoder.Decode(1483181948);
		}
	}

	public string ClassName {
		get {
			return StringDecoder.Decode(1483181943);
		}
	}

	public string Notes {
		get {
			return "";
		}
	}

	public ContextualHelp ContextualHelp {
		get {
			return new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483201826));
		}
	}

	/// <summary>
	/// Tooltip and long description are empty here, unlike the other buttons that translate them.
	/// </summary>
	public string ToolTipText {
		get {
			return "";
		}
	}

	public string LongDescriptionText {
		get {
			return "";
		}
	}

	public BitmapImage PreviewImage {
		get {
			return null;
		}
	}

	public string FolderName {
		get {
			return "";
		}
	}

	/// <summary>
	/// Arguments are ignored; the path is always resolved for "Environment.dll" with no folder.
	/// </summary>
	public PushButtonData CreateButton(string folder = "", string assemblyName = "Environment.dll") {
		string path = ((PathResolverBase)new AssemblyLocationResolver()).ResolvePath(this, "", "Environment.dll");
		return new PushButtonBuilder().BuildPushButton(this, path);
	}
}
