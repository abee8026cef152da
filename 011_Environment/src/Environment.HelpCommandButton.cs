/*
 * Defines a ribbon push button whose names, tooltip and help link come from StringDecoder by
 * numeric id, with two resource images and no preview. CreateButton resolves a path through
 * AssemblyLocationResolver and builds the PushButtonData with PushButtonBuilder.
 */
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

internal sealed class HelpCommandButton : RibbonButtonBase {
	public override string AssemblyName {
		get {
			return StringDecoder.Decode(1483194529);
		}
	}

	public override string RevitButtonToolTip {
		get {
			// Builds the tooltip from three decoded pieces. Only the first and last go through the
			// translator; the middle piece is appended as decoded.
			return TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483194445))
				+ StringDecoder.Decode(1483194483)
				+ TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483194476));
		}
	}

	public override string RevitButtonName {
		get {
			return StringDecoder.Decode(1483194388);
		}
	}

	public override string ClassName {
		get {
			return StringDecoder.Decode(1483194429);
		}
	}

	public override string GuideID {
		get {
			return "";
		}
	}

	public override BitmapImage SmallImage {
		get {
			return Environment.ResourceImages.ResourceImage254();
		}
	}

	public override BitmapImage LargeImage {
		get {
			return Environment.ResourceImages.ResourceImage253();
		}
	}

	public override ContextualHelp ContextualHelp {
		get {
			return new ContextualHelp(ContextualHelpType.Url, StringDecoder.Decode(1483194839));
		}
	}

	/// <summary>
	/// Uses the same decoded id as LongDescriptionText and is not translated, so both properties
	/// return the same text.
	/// </summary>
	public override string ToolTipText {
		get {
			return StringDecoder.Decode(1483194854);
		}
	}

	public override string LongDescriptionText {
		get {
			return StringDecoder.Decode(1483194854);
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
	/// Ignores both parameters and always resolves with an empty folder and Environment.dll.
	/// </summary>
	public override PushButtonData CreateButton(string folder = "", string assemblyName = "Environment.dll") {
		string path = new AssemblyLocationResolver().ResolvePath(this, "", "Environment.dll");
		return new PushButtonBuilder().BuildPushButton(this, path);
	}
}
