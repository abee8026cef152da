using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

namespace Environment
{
	/// <summary>
	/// Ribbon button with fixed icons and an empty FolderName.
	/// </summary>
	internal sealed class PlainRibbonButton : RibbonButtonBase
	{
		public string ButtonText
		{
			get
			{
				return StringDecoder.jb(1483201257);
			}
		}

		public string ButtonTooltip
		{
			get
			{
				return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483201166));
			}
		}

		public string RevitButtonName
		{
			get
			{
				return StringDecoder.jb(1483201192);
			}
		}

		public string ClassName
		{
			get
			{
				return StringDecoder.jb(1483201117);
			}
		}

		public string AvailabilityClassName
		{
			get
			{
				return string.Empty;
			}
		}

		public BitmapImage Image
		{
			get
			{
				return ResourceImages.ResourceImage127();
			}
		}

		public BitmapImage LargeImage
		{
			get
			{
				return ResourceImages.ResourceImage128();
			}
		}

		public ContextualHelp ContextualHelp
		{
			get
			{
				return new ContextualHelp(ContextualHelpType.Url, StringDecoder.jb(1483201049));
			}
		}

		public string ToolTipText
		{
			get
			{
				return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483201060));
			}
		}

		public string LongDescriptionText
		{
			get
			{
				return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483201477));
			}
		}

		public BitmapImage PreviewImage
		{
			get
			{
				return null;
			}
		}

		public string FolderName
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Ignores both arguments; AssemblyLocationResolver is always given an empty tail and a
		/// fixed assembly name.
		/// </summary>
		public PushButtonData CreateButton(string rbExtraTail = "", string dllName = "Environment.dll")
		{
			string buttonTail = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.jb(1483168793));
			return new PushButtonBuilder().BuildPushButton(this, buttonTail);
		}
	}
}
