/*
 * Defines a ribbon push button with fixed Russian labels, translated tooltips, two resource icons
 * and a help link. Its CreateButton resolves the assembly path through AssemblyLocationResolver
 * and builds the button with PushButtonBuilder.
 */
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

internal sealed class ExportCommandButton : RibbonButtonBase {
	/// <summary>
	/// AssemblyName and RevitButtonName return the same literal.
	/// </summary>
	public override string AssemblyName {
		get {
			return "Создать ось";
		}
	}

	public override string RevitButtonToolTip {
		get {
			return TranslationHelper.GetTranslator().Translate("Создает ось по выделенным точкам");
		}
	}

	public override string RevitButtonName {
		get {
			return "Создать ось";
		}
	}

	public override string ClassName {
		get {
			return "Заметок нет";
		}
	}

	/// <summary>
	/// Returns the same text as ClassName.
	/// </summary>
	public override string GuideID {
		get {
			return "Заметок нет";
		}
	}

	public override BitmapImage SmallImage {
		get {
			return Environment.ResourceImages.ResourceImage027();
		}
	}

	public override BitmapImage LargeImage {
		get {
			return Environment.ResourceImages.ResourceImage028();
		}
	}

	/// <summary>
	/// A new ContextualHelp object is created on every read.
	/// </summary>
	public override ContextualHelp ContextualHelp {
		get {
			return new ContextualHelp(ContextualHelpType.Url, "https://plugin-help.example/category/environment-help/axis/");
		}
	}

	public override string ToolTipText {
		get {
			return TranslationHelper.GetTranslator().Translate("Create axis help page");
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
	/// The folder and assemblyName arguments are not used. The resolver always receives an empty
	/// folder and Environment.dll.
	/// </summary>
	public override PushButtonData CreateButton(string folder = "", string assemblyName = "Environment.dll") {
		string path = new AssemblyLocationResolver().ResolvePath(this, "", "Environment.dll");
		return new PushButtonBuilder().BuildPushButton(this, path);
	}
}
