using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

/// <summary>
/// Help button whose text, link and tooltips all come from StringDecoder.
/// </summary>
internal sealed class HelpCommandButton : RibbonButtonBase {
	public string ButtonText {
		get {
			return StringDecoder.Decode(1483194529);
		}
	}

	/// <summary>
	/// Only the outer two parts are translated; the middle decoded part is joined untranslated
	/// between them.
	/// </summary>
	public string Description {
		get {
			return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483194445))
				+ StringDecoder.Decode(1483194483)
				+ TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483194476));
		}
	}

	public string RevitButtonName {
		get {
			return StringDecoder.Decode(1483194388);
		}
	}

	public string ClassName {
		get {
			return StringDecoder.Decode(1483194429);
		}
	}

	public string Notes {
		get {
			return "";
		}
	}

	/// <summary>
	/// Small and large icons use resources in descending order, unlike the other buttons.
	/// </summary>
	public BitmapImage SmallImage {
		get {
			return Environment.ResourceImages.ResourceImage254();
		}
	}

	public BitmapImage LargeImage {
		get {
			return Environment.ResourceImages.ResourceImage253();
		}
	}

	public ContextualHelp ContextualHelp {
		get {
			return new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483194839));
		}
	}

	/// <summary>
	/// Tooltip and long description share one decoded value and are not translated.
	/// </summary>
	public string ToolTipText {
		get {
			return StringDecoder.Decode(1483194854);
		}
	}

	public string LongDescriptionText {
		get {
			return StringDecoder.Decode(1483194854);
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
	/// Parameters are ignored; resolution always uses an empty folder and "Environment.dll".
	/// </summary>
	public PushButtonData CreateButton(string folder = "", string assemblyName = "Environment.dll") {
		string path = ((PathResolverBase)new AssemblyLocationResolver()).ResolvePath(this, "", "Environment.dll");
		return new PushButtonBuilder().BuildPushButton(this, path);
	}
}
