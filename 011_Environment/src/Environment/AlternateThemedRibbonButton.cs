/*
 * Describes one ribbon push button whose small and large icons follow the UI theme, and builds its
 * PushButtonData. The constructor picks an icon pair from UIThemeManager.CurrentTheme, and
 * UpdateIcon can be called later to swap the pair. SmallImage and LargeImage only read back the
 * pair that was last stored. Each text property decodes its string on every read, and the
 * user-facing ones go through the translator each time. CreateButton gets a path string from
 * ResourcePathFinder and hands it, with this object, to PushButtonBuilder.
 */
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

namespace Environment
{
	internal sealed class AlternateThemedRibbonButton : RibbonButtonBase, IThemeButton
	{
		private BitmapImage smallIcon;

		private BitmapImage largeIcon;

		public override BitmapImage SmallImage
		{
			get
			{
				return SmallIcon;
			}
		}

		public override BitmapImage LargeImage
		{
			get
			{
				return LargeIcon;
			}
		}

		public BitmapImage SmallIcon
		{
			get
			{
				return smallIcon;
			}
			set
			{
				smallIcon = value;
			}
		}

		public BitmapImage LargeIcon
		{
			get
			{
				return largeIcon;
			}
			set
			{
				largeIcon = value;
			}
		}

		/// <summary>
		/// The icons are filled in here so that SmallImage and LargeImage are not null before
		/// anyone calls UpdateIcon.
		/// </summary>
		public AlternateThemedRibbonButton()
		{
			UpdateIcon(UIThemeManager.CurrentTheme);
		}

		/// <summary>
		/// Only UITheme.Light selects the first pair; every other theme value falls to the else
		/// branch. Both icons are replaced together, so a theme switch never leaves one old icon
		/// beside one new one.
		/// </summary>
		public void UpdateIcon(UITheme theme)
		{
			if (theme == UITheme.Light)
			{
				SmallIcon = ResourceImages.ResourceImage197();
				LargeIcon = ResourceImages.ResourceImage198();
			}
			else
			{
				SmallIcon = ResourceImages.ResourceImage195();
				LargeIcon = ResourceImages.ResourceImage196();
			}
		}

		public override string AssemblyName
		{
			get
			{
				return StringDecoder.jb(1483179203);
			}
		}

		public override string RevitButtonToolTip
		{
			get
			{
				return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185294));
			}
		}

		public override string RevitButtonName
		{
			get
			{
				return StringDecoder.jb(1483185305);
			}
		}

		public override string ClassName
		{
			get
			{
				return StringDecoder.jb(1483179244);
			}
		}

		/// <summary>
		/// GuideID decodes the same value as ClassName.
		/// </summary>
		public override string GuideID
		{
			get
			{
				return StringDecoder.jb(1483179244);
			}
		}

		public override ContextualHelp ContextualHelp
		{
			get
			{
				return new ContextualHelp(ContextualHelpType.Url, StringDecoder.jb(1483183395));
			}
		}

		public override string ToolTipText
		{
			get
			{
				return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483179095));
			}
		}

		public override string LongDescriptionText
		{
			get
			{
				return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483179113));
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
				return StringDecoder.jb(1483209881);
			}
		}

		/// <summary>
		/// Both arguments go unchanged to ResourcePathFinder, so the caller's tail and dll name
		/// decide which path is resolved.
		/// </summary>
		public override PushButtonData CreateButton(string rbExtraTail = "", string dllName = "Environment.dll")
		{
			string buttonTail = new ResourcePathFinder().ResolvePath(this, rbExtraTail, dllName);
			return new PushButtonBuilder().BuildPushButton(this, buttonTail);
		}
	}
}
