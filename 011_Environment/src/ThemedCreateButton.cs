/*
 * Defines a theme-aware ribbon button. The constructor loads the icon pair for the current UI
 * theme, UpdateIcon switches between the dark and light pairs, and SmallImage and LargeImage read
 * the stored icons. Labels and tooltips are fixed Russian texts sent through the translator, and
 * the folder name is decoded. CreateButton resolves its path with ResourcePathFinder from the
 * caller's folder and assembly name, then builds the button with PushButtonBuilder.
 */
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

internal sealed class ThemedCreateButton : RibbonButtonBase, IThemeButton {
	/// <summary>
	/// Icon storage shared by the SmallIcon and LargeIcon properties and the image overrides that
	/// return them.
	/// </summary>
	private BitmapImage _smallIcon;

	private BitmapImage _largeIcon;

	public ThemedCreateButton() {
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
	/// The check is for Dark alone: Dark loads images 141 and 142, and every other theme value
	/// loads 139 and 140.
	/// </summary>
	public void UpdateIcon(UITheme theme) {
		if (theme == UITheme.Dark) {
			SmallIcon = Environment.ResourceImages.ResourceImage141();
			LargeIcon = Environment.ResourceImages.ResourceImage142();
		}
		else {
			SmallIcon = Environment.ResourceImages.ResourceImage139();
			LargeIcon = Environment.ResourceImages.ResourceImage140();
		}
	}

	public override string AssemblyName {
		get {
			return "Нумерация эвакуационных уровней";
		}
	}

	public override string RevitButtonToolTip {
		get {
			return TranslationHelper.GetTranslator().Translate("Нумерация эвакуационных уровней в помещениях по выбранной нумерации");
		}
	}

	public override string RevitButtonName {
		get {
			return "Нумерация эвак. уровней";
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
			return new ContextualHelp(ContextualHelpType.Url, "https://github.com/example-author/scripts/wiki/%D0%9D%D1%83%D0%BC%D0%B5%D1%80%D0%B0%D1%86%D0%B8%D1%8F-%D1%8D%D0%B2%D0%B0%D0%BA%D1%83%D0%B0%D1%86%D0%B8%D0%BE%D0%BD%D0%BD%D1%8B%D1%85-%D1%83%D1%80%D0%BE%D0%B2%D0%BD%D0%B5%D0%B9");
		}
	}

	public override string ToolTipText {
		get {
			return TranslationHelper.GetTranslator().Translate("Нумерация эвак. уровней help page");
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
			return StringDecoder.Decode(1483200909);
		}
	}

	/// <summary>
	/// This button passes its arguments through. With the defaults it resolves from an empty folder
	/// and Environment.dll, and a folder supplied by the caller changes the path.
	/// </summary>
	public override PushButtonData CreateButton(string folder = "", string assemblyName = "Environment.dll") {
		string path = new ResourcePathFinder().ResolvePath(this, folder, assemblyName);
		return new PushButtonBuilder().BuildPushButton(this, path);
	}
}
