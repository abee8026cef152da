using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

/// <summary>
/// Button for numbering rooms from an Excel file; fixed icons, no preview image.
/// </summary>
internal sealed class ListCommandButton : RibbonButtonBase {
	public string ButtonText {
		get {
			return "Нумерация помещений";
		}
	}

	public string Description {
		get {
			return TranslationHelper.GetTranslator().Translate("Нумерация помещений из файла Excel");
		}
	}

	public string RevitButtonName {
		get {
			return "Нумерация рум из Excel";
		}
	}

	public string ClassName {
		get {
			return "Заметок нет";
		}
	}

	public string Notes {
		get {
			return "Заметок нет";
		}
	}

	public BitmapImage SmallImage {
		get {
			return Environment.ResourceImages.ResourceImage231();
		}
	}

	public BitmapImage LargeImage {
		get {
			return Environment.ResourceImages.ResourceImage232();
		}
	}

	/// <summary>
	/// The help link holds unencoded Cyrillic text, while the other wiki links here are
	/// percent-encoded.
	/// </summary>
	public ContextualHelp ContextualHelp {
		get {
			return new ContextualHelp(ContextualHelpType.Url, "https://github.com/example-author/scripts/wiki/Скрипт-нумерации-помещений-из-Excel");
		}
	}

	public string ToolTipText {
		get {
			return TranslationHelper.GetTranslator().Translate("Нумерация рум из Excel help page");
		}
	}

	public string LongDescriptionText {
		get {
			return TranslationHelper.GetTranslator().Translate("Открыть страницу с описанием скрипта на сайте разработчика");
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
	/// Folder and assemblyName are ignored, so callers cannot redirect this button to another
	/// library.
	/// </summary>
	public PushButtonData CreateButton(string folder = "", string assemblyName = "Environment.dll") {
		string path = ((PathResolverBase)new AssemblyLocationResolver()).ResolvePath(this, "", "Environment.dll");
		return new PushButtonBuilder().BuildPushButton(this, path);
	}
}
