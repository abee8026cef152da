/*
 * Describes a ribbon push button with a fixed icon pair and an empty FolderName, and builds its
 * PushButtonData. CreateButton ignores both of its parameters. It asks AssemblyLocationResolver
 * for a path using an empty tail and a fixed decoded dll name, then passes that path and this
 * object to PushButtonBuilder. Text properties decode on every read, and tooltip and description
 * text are translated each time.
 */
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

namespace Environment
{
	internal sealed class PlainRibbonButton : RibbonButtonBase
	{
		public override string AssemblyName
		{
			get
			{
				return StringDecoder.jb(1483201257);
			}
		}

		public override string RevitButtonToolTip
		{
			get
			{
				return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483201166));
			}
		}

		public override string RevitButtonName
		{
			get
			{
				return StringDecoder.jb(1483201192);
			}
		}

		public override string ClassName
		{
			get
			{
				return StringDecoder.jb(1483201117);
			}
		}

		public override string GuideID
		{
			get
			{
				return string.Empty;
			}
		}

		public override BitmapImage SmallImage
		{
			get
			{
				return ResourceImages.ResourceImage127();
			}
		}

		public override BitmapImage LargeImage
		{
			get
			{
				return ResourceImages.ResourceImage128();
			}
		}

		public override ContextualHelp ContextualHelp
		{
			get
			{
				return new ContextualHelp(ContextualHelpType.Url, StringDecoder.jb(1483201049));
			}
		}

		public override string ToolTipText
		{
			get
			{
				return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483201060));
			}
		}

		public override string LongDescriptionText
		{
			get
			{
				return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483201477));
			}
		}

		public override BitmapImage PreviewImage
		{
			get
			{
				return null;
			}
		}

		public override string FolderName
		{
			get
			{
				return string.Empty;
			}
		}

		public override PushButtonData CreateButton(string rbExtraTail = "", string dllName = "Environment.dll")
		{
			// The caller's rbExtraTail and dllName have no effect here, so callers cannot redirect
			// where this button points.
			string buttonTail = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.jb(1483168793));
			return new PushButtonBuilder().BuildPushButton(this, buttonTail);
		}
	}
}
