using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

namespace Environment
{
	/// <summary>
	/// Ribbon push button with fixed icons and no availability class; the button path comes from
	/// ResourcePathFinder.
	/// </summary>
	internal sealed class DefaultRibbonButton : RibbonButtonBase
	{
		public string ButtonText
		{
			get
			{
				return StringDecoder.jb(1483181155);
			}
		}

		public string ButtonTooltip
		{
			get
			{
				return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483181068));
			}
		}

		public string RevitButtonName
		{
			get
			{
				return StringDecoder.jb(1483181109);
			}
		}

		public string ClassName
		{
			get
			{
				return StringDecoder.jb(1483181095);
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
				return ResourceImages.ResourceImage145();
			}
		}

		public BitmapImage LargeImage
		{
			get
			{
				return ResourceImages.ResourceImage146();
			}
		}

		public ContextualHelp ContextualHelp
		{
			get
			{
				return new ContextualHelp(ContextualHelpType.Url, StringDecoder.jb(1483201304));
			}
		}

		public string ToolTipText
		{
			get
			{
				return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483181544));
			}
		}

		public string LongDescriptionText
		{
			get
			{
				return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483181448));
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
				return StringDecoder.jb(1483210142);
			}
		}

		/// <summary>
		/// rbExtraTail and dllName pass straight to the path finder; dllName must match the
		/// assembly file name for the path to resolve.
		/// </summary>
		public PushButtonData CreateButton(string rbExtraTail = "", string dllName = "Environment.dll")
		{
			string buttonTail = new ResourcePathFinder().ResolvePath(this, rbExtraTail, dllName);
			return new PushButtonBuilder().BuildPushButton(this, buttonTail);
		}
	}
}
