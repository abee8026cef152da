/*
 * Describes a themed ribbon push button and builds its PushButtonData. The constructor stores the
 * icon pair for UIThemeManager.CurrentTheme, and UpdateIcon swaps both icons for a later theme.
 * Before resolving its path, CreateButton caps the caller's tail at a fixed value, then passes the
 * result to ResourcePathFinder. The resulting path and this object go to PushButtonBuilder. Text
 * properties decode on every read, and user-facing text is translated each time.
 */
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Environment;
using Microsoft.VisualBasic.CompilerServices;

namespace Environment
{
	internal sealed class TruncatedNameRibbonButton : RibbonButtonBase, IThemeButton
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

		public TruncatedNameRibbonButton()
		{
			UpdateIcon(UIThemeManager.CurrentTheme);
		}

		/// <summary>
		/// Light selects one pair, and every other theme value selects the other. Assigning both
		/// icons keeps SmallImage and LargeImage on the same theme.
		/// </summary>
		public void UpdateIcon(UITheme theme)
		{
			if (theme == UITheme.Light)
			{
				SmallIcon = ResourceImages.ResourceImage151();
				LargeIcon = ResourceImages.ResourceImage152();
			}
			else
			{
				SmallIcon = ResourceImages.ResourceImage149();
				LargeIcon = ResourceImages.ResourceImage150();
			}
		}

		public override string AssemblyName
		{
			get
			{
				return StringDecoder.jb(1483180357);
			}
		}

		public override string RevitButtonToolTip
		{
			get
			{
				return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483180384));
			}
		}

		public override string RevitButtonName
		{
			get
			{
				return StringDecoder.jb(1483180302);
			}
		}

		public override string ClassName
		{
			get
			{
				return StringDecoder.jb(1483180341);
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
				// This help value is the same decoded string that PlainRibbonButton uses.
				return new ContextualHelp(ContextualHelpType.Url, StringDecoder.jb(1483201049));
			}
		}

		public override string ToolTipText
		{
			get
			{
				return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483179773));
			}
		}

		public override string LongDescriptionText
		{
			get
			{
				return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483179666));
			}
		}

		public override BitmapImage PreviewImage
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// FolderName decodes the same value as RevitButtonName, so the button name doubles as its
		/// resource folder name.
		/// </summary>
		public override string FolderName
		{
			get
			{
				return StringDecoder.jb(1483180302);
			}
		}

		public override PushButtonData CreateButton(string rbExtraTail = "", string dllName = "Environment.dll")
		{
			ResourcePathFinder pathFinder = new ResourcePathFinder();
			// Binary comparison: a tail that sorts strictly after the fixed value is replaced by
			// it, while an equal or lower tail passes through. The cap applies before
			// ResourcePathFinder sees the tail.
			if (Operators.CompareString(rbExtraTail, StringDecoder.jb(1483168855), false) > 0)
			{
				rbExtraTail = StringDecoder.jb(1483168855);
			}
			string buttonTail = pathFinder.ResolvePath(this, rbExtraTail, dllName);
			return new PushButtonBuilder().BuildPushButton(this, buttonTail);
		}
	}
}
