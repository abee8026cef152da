using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

/// <summary>
/// Button with fixed icons and a preview image; its text comes from StringDecoder.
/// </summary>
internal sealed class PlainCommandButton : RibbonButtonBase {
	public string ButtonText {
		get {
			return StringDecoder.Decode(1483193059);
		}
	}

	public string Description {
		get {
			return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483184763));
		}
	}

	public string RevitButtonName {
		get {
			return StringDecoder.Decode(1483192969);
		}
	}

	public string ClassName {
		get {
			return StringDecoder.Decode(1483192967);
		}
	}

	/// <summary>
	/// Notes reuses the same decoded value as ClassName, so both always show identical text.
	/// </summary>
	public string Notes {
		get {
			return StringDecoder.Decode(1483192967);
		}
	}

	public BitmapImage SmallImage {
		get {
			return Environment.ResourceImages.ResourceImage163();
		}
	}

	public BitmapImage LargeImage {
		get {
			return Environment.ResourceImages.ResourceImage164();
		}
	}

	public ContextualHelp ContextualHelp {
		get {
			return new ContextualHelp(ContextualHelpType.Url, "https://github.com/example-dev/environment_web/tree/main");
		}
	}

	public string ToolTipText {
		get {
			return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483192997));
		}
	}

	public string LongDescriptionText {
		get {
			return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483192897));
		}
	}

	public BitmapImage PreviewImage {
		get {
			return Environment.ResourceImages.ResourceImage262();
		}
	}

	public string FolderName {
		get {
			return "";
		}
	}

	/// <summary>
	/// Folder and assemblyName are ignored; the resolver always gets an empty folder and
	/// "Environment.dll".
	/// </summary>
	public PushButtonData CreateButton(string folder = "", string assemblyName = "Environment.dll") {
		string path = ((PathResolverBase)new AssemblyLocationResolver()).ResolvePath(this, "", "Environment.dll");
		return new PushButtonBuilder().BuildPushButton(this, path);
	}
}
