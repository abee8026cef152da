/*
 * Defines a ribbon push button with decoded and translated texts, two icons plus a preview image,
 * and a fixed help link. CreateButton asks AssemblyLocationResolver for the path and passes it,
 * with the button, to PushButtonBuilder.
 */
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

internal sealed class PlainCommandButton : RibbonButtonBase {
	public override string AssemblyName {
		get {
			return StringDecoder.Decode(1483193059);
		}
	}

	public override string RevitButtonToolTip {
		get {
			return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483184763));
		}
	}

	public override string RevitButtonName {
		get {
			return StringDecoder.Decode(1483192969);
		}
	}

	/// <summary>
	/// ClassName and GuideID decode the same id, so they always return equal strings.
	/// </summary>
	public override string ClassName {
		get {
			return StringDecoder.Decode(1483192967);
		}
	}

	public override string GuideID {
		get {
			return StringDecoder.Decode(1483192967);
		}
	}

	public override BitmapImage SmallImage {
		get {
			return Environment.ResourceImages.ResourceImage163();
		}
	}

	public override BitmapImage LargeImage {
		get {
			return Environment.ResourceImages.ResourceImage164();
		}
	}

	public override ContextualHelp ContextualHelp {
		get {
			return new ContextualHelp(ContextualHelpType.Url, "https://github.com/example-dev/environment_web/tree/main");
		}
	}

	public override string ToolTipText {
		get {
			return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483192997));
		}
	}

	public override string LongDescriptionText {
		get {
			return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483192897));
		}
	}

	/// <summary>
	/// Unlike most buttons in this set, this one supplies a preview image instead of null.
	/// </summary>
	public override BitmapImage PreviewImage {
		get {
			return Environment.ResourceImages.ResourceImage262();
		}
	}

	public override string FolderName {
		get {
			return "";
		}
	}

	/// <summary>
	/// Both parameters are ignored. The path is always resolved with an empty folder and
	/// Environment.dll.
	/// </summary>
	public override PushButtonData CreateButton(string folder = "", string assemblyName = "Environment.dll") {
		string path = new AssemblyLocationResolver().ResolvePath(this, "", "Environment.dll");
		return new PushButtonBuilder().BuildPushButton(this, path);
	}
}
