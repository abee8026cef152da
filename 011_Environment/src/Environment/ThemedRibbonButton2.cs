/*
 * Describes a ribbon push button whose icons follow the UI theme, and builds its PushButtonData.
 * The constructor stores an icon pair for UIThemeManager.CurrentTheme, and UpdateIcon replaces
 * that pair when called again. CreateButton differs from the other themed buttons: it uses
 * InstallDirectoryResolver, so the target is searched for in a folder beside the assembly. When
 * that folder is absent, the target falls back to AssemblyName. Text properties decode on every
 * read, and user-facing text is translated each time.
 */
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;

namespace Environment
{
	internal sealed class ThemedRibbonButton2 : RibbonButtonBase, IThemeButton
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

		public ThemedRibbonButton2()
		{
			UpdateIcon(UIThemeManager.CurrentTheme);
		}

		/// <summary>
		/// Light picks one pair; any other theme value gets the other pair. Both icons are always
		/// set together.
		/// </summary>
		public void UpdateIcon(UITheme theme)
		{
			if (theme == UITheme.Light)
			{
				SmallIcon = ResourceImages.ResourceImage213();
				LargeIcon = ResourceImages.ResourceImage214();
			}
			else
			{
				SmallIcon = ResourceImages.ResourceImage211();
				LargeIcon = ResourceImages.ResourceImage212();
			}
		}

		public override string AssemblyName
		{
			get
			{
				return StringDecoder.jb(1483178404);
			}
		}

		public override string RevitButtonToolTip
		{
			get
			{
				return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185180));
			}
		}

		public override string RevitButtonName
		{
			get
			{
				return StringDecoder.jb(1483178312);
			}
		}

		public override string ClassName
		{
			get
			{
				return StringDecoder.jb(1483178311);
			}
		}

		public override string GuideID
		{
			get
			{
				return string.Empty;
			}
		}

		public override ContextualHelp ContextualHelp
		{
			get
			{
				return new ContextualHelp(ContextualHelpType.Url, StringDecoder.jb(1483178619));
			}
		}

		public override string ToolTipText
		{
			get
			{
				return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483178264));
			}
		}

		public override string LongDescriptionText
		{
			get
			{
				return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483178245));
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
				return StringDecoder.jb(1483209961);
			}
		}

		/// <summary>
		/// InstallDirectoryResolver maps and caps rbExtraTail itself before choosing a subfolder,
		/// so callers may pass the raw tail.
		/// </summary>
		public override PushButtonData CreateButton(string rbExtraTail = "", string dllName = "Environment.dll")
		{
			string buttonTail = new InstallDirectoryResolver().ResolvePath(this, rbExtraTail, dllName);
			return new PushButtonBuilder().BuildPushButton(this, buttonTail);
		}
	}
}
