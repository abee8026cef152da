/*
 * Defines a ribbon push button with fixed Russian labels, translated tooltip texts, two resource
 * icons and a help link. CreateButton gets the path from AssemblyLocationResolver and hands it,
 * with the button, to PushButtonBuilder.
 */
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

internal sealed class ListCommandButton : RibbonButtonBase {
	public override string AssemblyName {
		get {
			return "Нумерация помещений";
		}
	}

	public override string RevitButtonToolTip {
		get {
			return TranslationHelper.GetTranslator().Translate("Нумерация помещений из файла Excel");
		}
	}

	/// <summary>
	/// Here RevitButtonName differs from AssemblyName, so code elsewhere cannot assume the two are
	/// equal for every button.
	/// </summary>
	public override string RevitButtonName {
		get {
			return "Нумерация рум из Excel";
		}
	}

	public override string ClassName {
		get {
			return "Заметок нет";
		}
	}

	public override string GuideID {
		get {
			return "Заметок нет";
		}
	}

	public override BitmapImage SmallImage {
		get {
			return Environment.ResourceImages.ResourceImage231();
		}
	}

	public override BitmapImage LargeImage {
		get {
			return Environment.ResourceImages.ResourceImage232();
		}
	}

	public override ContextualHelp ContextualHelp {
		get {
			// The URL keeps its Cyrillic path characters as written, not percent-encoded as in
			// some other buttons.
			return new ContextualHelp(ContextualHelpType.Url, "https://github.com/example-author/scripts/wiki/Скрипт-нумерации-помещений-из-Excel");
		}
	}

	public override string ToolTipText {
		get {
			return TranslationHelper.GetTranslator().Translate("Нумерация рум из Excel help page");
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
	/// Both arguments are ignored. Resolution always uses an empty folder and Environment.dll,
	/// whatever the caller passes.
	/// </summary>
	public override PushButtonData CreateButton(string folder = "", string assemblyName = "Environment.dll") {
		string path = new AssemblyLocationResolver().ResolvePath(this, "", "Environment.dll");
		return new PushButtonBuilder().BuildPushButton(this, path);
	}
}
