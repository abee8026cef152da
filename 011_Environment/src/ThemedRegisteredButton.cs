/*
 * Defines a theme-aware ribbon button that, when constructed, registers itself in a dictionary
 * owned by the caller with a null RibbonItem as its value, then loads the icons for the current
 * theme. SmallImage and LargeImage return the icons that UpdateIcon last stored. Texts come from
 * StringDecoder, the tooltip goes through the translator, and CreateButton builds the button from
 * an AssemblyLocationResolver path.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

internal sealed class ThemedRegisteredButton : RibbonButtonBase, IThemeButton {
	private BitmapImage _smallIcon;

	private BitmapImage _largeIcon;

	/// <summary>
	/// The ref parameter is never reassigned, so it only shares the caller's dictionary.
	/// Dictionary.Add throws if an equal key is already present, and because registration comes
	/// first, such a failure stops construction before any icon is loaded.
	/// </summary>
	public ThemedRegisteredButton(ref Dictionary<IThemeButton, RibbonItem> buttons) {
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

	public override BitmapImage SmallImage {
		get {
			return SmallIcon;
		}
	}

	public override BitmapImage LargeImage {
		get {
			return LargeIcon;
		}
	}

	/// <summary>
	/// Only Dark selects images 051 and 052; every other theme gets 053 and 054.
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

	public override string AssemblyName {
		get {
			return StringDecoder.Decode(1483168793);
		}
	}

	public override string RevitButtonToolTip {
		get {
			return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483181898));
		}
	}

	public override string RevitButtonName {
		get {
			return StringDecoder.Decode(1483181948);
		}
	}

	public override string ClassName {
		get {
			return StringDecoder.Decode(1483181943);
		}
	}

	public override string GuideID {
		get {
			return "";
		}
	}

	public override ContextualHelp ContextualHelp {
		get {
			return new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483201826));
		}
	}

	public override string ToolTipText {
		get {
			return "";
		}
	}

	public override string LongDescriptionText {
		get {
			return "";
		}
	}

	public override BitmapImage PreviewImage {
		get {
			return null;
		}
	}

	public override string FolderName {
		get {
			return "";
		}
	}

	public override PushButtonData CreateButton(string folder = "", string assemblyName = "Environment.dll") {
		string path = new AssemblyLocationResolver().ResolvePath(this, "", "Environment.dll");
		return new PushButtonBuilder().BuildPushButton(this, path);
	}
}
