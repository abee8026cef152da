/*
 * Defines a theme-aware ribbon button. Its constructor loads the icon pair for
 * UIThemeManager.CurrentTheme, and UpdateIcon, required by IThemeButton, replaces that pair later.
 * SmallImage and LargeImage hand out the stored icons, the other properties return fixed labels,
 * translated tooltips and a help link, and CreateButton builds the button from a path returned by
 * AssemblyLocationResolver.
 */
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

internal sealed class ThemedExportButton : RibbonButtonBase, IThemeButton {
	private BitmapImage _smallIcon;

	private BitmapImage _largeIcon;

	public ThemedExportButton() {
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

	/// <summary>
	/// Reads through SmallIcon, so a value set by UpdateIcon or directly through the setter is what
	/// this override returns.
	/// </summary>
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
	/// Dark selects images 085 and 086; any other theme falls through to 083 and 084.
	/// </summary>
	public void UpdateIcon(UITheme theme) {
		if (theme == UITheme.Dark) {
			SmallIcon = Environment.ResourceImages.ResourceImage085();
			LargeIcon = Environment.ResourceImages.ResourceImage086();
		}
		else {
			SmallIcon = Environment.ResourceImages.ResourceImage083();
			LargeIcon = Environment.ResourceImages.ResourceImage084();
		}
	}

	public override string AssemblyName {
		get {
			return "Рабочая_плоскость";
		}
	}

	public override string RevitButtonToolTip {
		get {
			return TranslationHelper.GetTranslator().Translate("Создание и перемещение рабочих плоскостей по выделенным точкам");
		}
	}

	public override string RevitButtonName {
		get {
			return "Рабочая_плоскость";
		}
	}

	public override string ClassName {
		get {
			return "Заметок нет";
		}
	}

	public override string GuideID {
		get {
			return "";
		}
	}

	public override ContextualHelp ContextualHelp {
		get {
			return new ContextualHelp(ContextualHelpType.Url, "https://github.com/example-author/scripts/wiki/sketch-plane");
		}
	}

	public override string ToolTipText {
		get {
			return TranslationHelper.GetTranslator().Translate("Рабочая_плоскость help page");
		}
	}

	public override string LongDescriptionText {
		get {
			return TranslationHelper.GetTranslator().Translate("Открыть страницу с описанием скрипта на сайте разработчика");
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

	/// <summary>
	/// The arguments are ignored. The resolver always receives an empty folder and Environment.dll.
	/// </summary>
	public override PushButtonData CreateButton(string folder = "", string assemblyName = "Environment.dll") {
		string path = new AssemblyLocationResolver().ResolvePath(this, "", "Environment.dll");
		return new PushButtonBuilder().BuildPushButton(this, path);
	}
}
