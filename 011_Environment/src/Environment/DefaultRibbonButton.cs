/*
 * Describes a ribbon push button with a fixed icon pair and no theme handling, and builds its
 * PushButtonData. The image properties call ResourceImages on every read and keep nothing in
 * fields. Each text property decodes its string on every read, and tooltip and description text
 * are translated each time. GuideID is empty. CreateButton passes the caller's tail and dll name
 * to ResourcePathFinder and hands the resulting path, with this object, to PushButtonBuilder.
 */
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

namespace Environment
{
	internal sealed class DefaultRibbonButton : RibbonButtonBase
	{
		public override string AssemblyName
		{
			get
			{
				return StringDecoder.jb(1483181155);
			}
		}

		public override string RevitButtonToolTip
		{
			get
			{
				return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483181068));
			}
		}

		public override string RevitButtonName
		{
			get
			{
				return StringDecoder.jb(1483181109);
			}
		}

		public override string ClassName
		{
			get
			{
				return StringDecoder.jb(1483181095);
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
				return ResourceImages.ResourceImage145();
			}
		}

		public override BitmapImage LargeImage
		{
			get
			{
				return ResourceImages.ResourceImage146();
			}
		}

		public override ContextualHelp ContextualHelp
		{
			get
			{
				return new ContextualHelp(ContextualHelpType.Url, StringDecoder.jb(1483201304));
			}
		}

		public override string ToolTipText
		{
			get
			{
				return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483181544));
			}
		}

		public override string LongDescriptionText
		{
			get
			{
				return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483181448));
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
				return StringDecoder.jb(1483210142);
			}
		}

		/// <summary>
		/// The construction path matches AlternateThemedRibbonButton; only the metadata this class
		/// supplies differs.
		/// </summary>
		public override PushButtonData CreateButton(string rbExtraTail = "", string dllName = "Environment.dll")
		{
			string buttonTail = new ResourcePathFinder().ResolvePath(this, rbExtraTail, dllName);
			return new PushButtonBuilder().BuildPushButton(this, buttonTail);
		}
	}
}
