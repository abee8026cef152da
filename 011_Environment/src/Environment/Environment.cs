/*
 * Describes four Revit ribbon push buttons. Each one derives from RibbonButtonBase and implements
 * IThemeButton. Each caches a small and a large BitmapImage that UpdateIcon picks from the UI
 * theme, and the SmallImage and LargeImage overrides return those cached images. The names, class,
 * assembly, help URL and folder come from StringDecoder.jb, and the user-facing text also passes
 * through the translator each time it is read. CreateButton resolves a path string and then hands
 * the button and that string to PushButtonBuilder, which produces the PushButtonData.
 * RegisteredRibbonButton also adds itself to a dictionary owned by the caller when it is
 * constructed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;


namespace Environment
{
    /// <summary>
    /// UITheme.Dark selects ResourceImage103 and 104; any other theme selects 101 and 102.
    /// CreateButton passes the caller's version and image path straight through to
    /// ResourcePathFinder.
    /// </summary>
    internal sealed class ThemedRibbonButton3 : RibbonButtonBase, IThemeButton
    {
        /// <summary>
        /// Both fields are null until the constructor's UpdateIcon call assigns them.
        /// </summary>
        private BitmapImage smallIcon = null;
        private BitmapImage largeIcon = null;

        /// <summary>
        /// The icons are chosen from UIThemeManager.CurrentTheme at construction, so they match the
        /// theme in effect at that moment. A later theme change shows up here only after UpdateIcon
        /// is called again.
        /// </summary>
        public ThemedRibbonButton3()
        {
            UpdateIcon(UIThemeManager.CurrentTheme);
        }

        /// <summary>
        /// This returns the cached field instead of loading a resource, so every read reflects the
        /// most recent UpdateIcon call or direct assignment.
        /// </summary>
        public override BitmapImage SmallImage
        {
            get { return SmallIcon; }
        }

        public override BitmapImage LargeImage
        {
            get { return LargeIcon; }
        }

        /// <summary>
        /// The setter is public, so code holding the button through IThemeButton can also replace
        /// the image. UpdateIcon itself assigns the images through this property.
        /// </summary>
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
        /// Only UITheme.Dark takes the first branch, and every other theme value gets the light
        /// pair. For example, with Dark, SmallIcon becomes ResourceImage103 and LargeIcon becomes
        /// ResourceImage104.
        /// </summary>
        public void UpdateIcon(UITheme theme)
        {
            if (theme == UITheme.Dark)
            {
                SmallIcon = ResourceImages.ResourceImage103();
                LargeIcon = ResourceImages.ResourceImage104();
            }
            else
            {
                SmallIcon = ResourceImages.ResourceImage101();
                LargeIcon = ResourceImages.ResourceImage102();
            }
        }

        public override string AssemblyName
        {
            // StringDecoder.jb computes the value for this key each time the property is read.
            get { return StringDecoder.jb(1483191403); }
        }

        public override string RevitButtonToolTip
        {
            // GetTranslator is called on every read instead of once. The tooltip is therefore
            // whatever the translator returns at the moment of the read.
            get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483185962)); }
        }

        public override string RevitButtonName
        {
            get { return StringDecoder.jb(1483185976); }
        }

        public override string ClassName
        {
            get { return StringDecoder.jb(1483190928); }
        }

        public override string GuideID
        {
            // GuideID is empty and PreviewImage below is null, so this button supplies no guide or
            // preview.
            get { return string.Empty; }
        }

        public override ContextualHelp ContextualHelp
        {
            // Each read builds a new ContextualHelp of type Url, so callers never share one
            // instance.
            get { return new ContextualHelp(ContextualHelpType.Url, StringDecoder.jb(1483191806)); }
        }

        public override string ToolTipText
        {
            get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483190861)); }
        }

        public override string LongDescriptionText
        {
            get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483190884)); }
        }

        public override BitmapImage PreviewImage
        {
            get { return null; }
        }

        public override string FolderName
        {
            get { return StringDecoder.jb(1483210235); }
        }

        /// <summary>
        /// The defaults apply when a caller omits the arguments. Both values go unchanged to
        /// ResourcePathFinder, and the resulting string is handed to BuildPushButton together with
        /// this button.
        /// </summary>
        public override PushButtonData CreateButton(string strVersNumber = "", string imageOptPath = "Environment.dll")
        {
            string sMethod = new ResourcePathFinder().ResolvePath(this, strVersNumber, imageOptPath);
            PushButtonBuilder builder = new PushButtonBuilder();
            return builder.BuildPushButton(this, sMethod);
        }
    }
}
namespace Environment
{
    /// <summary>
    /// This button has no tooltip text, long description or folder name. Its icon mapping also
    /// differs: ResourceImage071 and 072 for Dark, 073 and 074 for other themes.
    /// </summary>
    internal sealed class RegisteredRibbonButton : RibbonButtonBase, IThemeButton
    {
        private BitmapImage smallIcon = null;
        private BitmapImage largeIcon = null;

        /// <summary>
        /// The dictionary is a reference type, so Add changes the caller's dictionary whether or
        /// not ref is used. A null pbList throws NullReferenceException before any icon is loaded.
        /// </summary>
        public RegisteredRibbonButton(ref Dictionary<IThemeButton, RibbonItem> pbList)
        {
            // The button is registered with a null RibbonItem, so the dictionary holds the button
            // before any ribbon item exists. Dictionary.Add throws ArgumentException if an equal
            // key is already present, and in that case the constructor stops before UpdateIcon
            // runs.
            pbList.Add(this, null);
            UpdateIcon(UIThemeManager.CurrentTheme);
        }

        public override BitmapImage SmallImage
        {
            get { return SmallIcon; }
        }

        public override BitmapImage LargeImage
        {
            get { return LargeIcon; }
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

        public void UpdateIcon(UITheme theme)
        {
            if (theme == UITheme.Dark)
            {
                SmallIcon = ResourceImages.ResourceImage071();
                LargeIcon = ResourceImages.ResourceImage072();
            }
            else
            {
                SmallIcon = ResourceImages.ResourceImage073();
                LargeIcon = ResourceImages.ResourceImage074();
            }
        }

        public override string AssemblyName
        {
            get { return StringDecoder.jb(1483201890); }
        }

        public override string RevitButtonToolTip
        {
            get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483190180)); }
        }

        public override string RevitButtonName
        {
            get { return StringDecoder.jb(1483190089); }
        }

        public override string ClassName
        {
            get { return StringDecoder.jb(1483190087); }
        }

        public override string GuideID
        {
            get { return string.Empty; }
        }

        public override ContextualHelp ContextualHelp
        {
            get { return new ContextualHelp(ContextualHelpType.Url, StringDecoder.jb(1483201826)); }
        }

        /// <summary>
        /// These empty strings mean the button carries no extended tooltip or long description. The
        /// other three buttons translate theirs.
        /// </summary>
        public override string ToolTipText
        {
            get { return string.Empty; }
        }

        public override string LongDescriptionText
        {
            get { return string.Empty; }
        }

        public override BitmapImage PreviewImage
        {
            get { return null; }
        }

        public override string FolderName
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Both parameters are disregarded here. AssemblyLocationResolver receives an empty version
        /// and a fixed decoded key instead, so passing a version or image path has no effect on
        /// this button's path.
        /// </summary>
        public override PushButtonData CreateButton(string strVersNumber = "", string imageOptPath = "Environment.dll")
        {
            string sMethod = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.jb(1483168793));
            PushButtonBuilder builder = new PushButtonBuilder();
            return builder.BuildPushButton(this, sMethod);
        }
    }
}
namespace Environment
{
    /// <summary>
    /// UITheme.Dark selects ResourceImage179 and 180, and other themes select 177 and 178. This
    /// button translates its tooltip, extended tooltip and long description.
    /// </summary>
    internal sealed class SecondaryRibbonButton2 : RibbonButtonBase, IThemeButton
    {
        private BitmapImage smallIcon = null;
        private BitmapImage largeIcon = null;

        public SecondaryRibbonButton2()
        {
            UpdateIcon(UIThemeManager.CurrentTheme);
        }

        public override BitmapImage SmallImage
        {
            get { return SmallIcon; }
        }

        public override BitmapImage LargeImage
        {
            get { return LargeIcon; }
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
        /// For example, a light theme sets SmallIcon to ResourceImage177 and LargeIcon to
        /// ResourceImage178.
        /// </summary>
        public void UpdateIcon(UITheme theme)
        {
            if (theme == UITheme.Dark)
            {
                SmallIcon = ResourceImages.ResourceImage179();
                LargeIcon = ResourceImages.ResourceImage180();
            }
            else
            {
                SmallIcon = ResourceImages.ResourceImage177();
                LargeIcon = ResourceImages.ResourceImage178();
            }
        }

        public override string AssemblyName
        {
            get { return StringDecoder.jb(1483193877); }
        }

        public override string RevitButtonToolTip
        {
            get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483194195)); }
        }

        public override string RevitButtonName
        {
            get { return StringDecoder.jb(1483200064); }
        }

        public override string ClassName
        {
            get { return StringDecoder.jb(1483194228); }
        }

        public override string GuideID
        {
            get { return string.Empty; }
        }

        public override ContextualHelp ContextualHelp
        {
            // As in the other buttons, a fresh Url-type help object wraps the decoded address on
            // every read.
            get { return new ContextualHelp(ContextualHelpType.Url, StringDecoder.jb(1483200214)); }
        }

        public override string ToolTipText
        {
            get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483194169)); }
        }

        public override string LongDescriptionText
        {
            get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483193553)); }
        }

        public override BitmapImage PreviewImage
        {
            get { return null; }
        }

        /// <summary>
        /// This uses the same StringDecoder key as RevitButtonName, so the folder name and the
        /// button name come from one decoded value.
        /// </summary>
        public override string FolderName
        {
            get { return StringDecoder.jb(1483200064); }
        }

        public override PushButtonData CreateButton(string strVersNumber = "", string imageOptPath = "Environment.dll")
        {
            // This is the same route as ThemedRibbonButton3: the caller's version and image path
            // pass through unchanged to ResourcePathFinder.
            string sMethod = new ResourcePathFinder().ResolvePath(this, strVersNumber, imageOptPath);
            PushButtonBuilder builder = new PushButtonBuilder();
            return builder.BuildPushButton(this, sMethod);
        }
    }
}
namespace Environment
{
    /// <summary>
    /// This button mixes the two patterns above. Like ThemedRibbonButton3, it translates its
    /// tooltip and long description. Like RegisteredRibbonButton, it has an empty folder name and
    /// resolves its path through AssemblyLocationResolver.
    /// </summary>
    internal sealed class TertiaryRibbonButton : RibbonButtonBase, IThemeButton
    {
        private BitmapImage smallIcon = null;
        private BitmapImage largeIcon = null;

        public TertiaryRibbonButton()
        {
            UpdateIcon(UIThemeManager.CurrentTheme);
        }

        public override BitmapImage SmallImage
        {
            get { return SmallIcon; }
        }

        public override BitmapImage LargeImage
        {
            get { return LargeIcon; }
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
        /// UITheme.Dark selects ResourceImage025 and 026, and any other theme selects 023 and 024.
        /// </summary>
        public void UpdateIcon(UITheme theme)
        {
            if (theme == UITheme.Dark)
            {
                SmallIcon = ResourceImages.ResourceImage025();
                LargeIcon = ResourceImages.ResourceImage026();
            }
            else
            {
                SmallIcon = ResourceImages.ResourceImage023();
                LargeIcon = ResourceImages.ResourceImage024();
            }
        }

        public override string AssemblyName
        {
            get { return StringDecoder.jb(1483192411); }
        }

        public override string RevitButtonToolTip
        {
            get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483184860)); }
        }

        public override string RevitButtonName
        {
            get { return StringDecoder.jb(1483192440); }
        }

        public override string ClassName
        {
            get { return StringDecoder.jb(1483192429); }
        }

        public override string GuideID
        {
            get { return string.Empty; }
        }

        public override ContextualHelp ContextualHelp
        {
            get { return new ContextualHelp(ContextualHelpType.Url, StringDecoder.jb(1483192377)); }
        }

        public override string ToolTipText
        {
            // This text and the long description below are translated on every read, as in
            // ThemedRibbonButton3.
            get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483192775)); }
        }

        public override string LongDescriptionText
        {
            get { return TranslationHelper.GetTranslator().Translate(StringDecoder.jb(1483192730)); }
        }

        public override BitmapImage PreviewImage
        {
            get { return null; }
        }

        /// <summary>
        /// The folder name is empty, as in RegisteredRibbonButton.
        /// </summary>
        public override string FolderName
        {
            get { return string.Empty; }
        }

        public override PushButtonData CreateButton(string strVersNumber = "", string imageOptPath = "Environment.dll")
        {
            // This passes the same fixed key and empty version as
            // RegisteredRibbonButton.CreateButton. Neither strVersNumber nor imageOptPath is used.
            string sMethod = new AssemblyLocationResolver().ResolvePath(this, string.Empty, StringDecoder.jb(1483168793));
            PushButtonBuilder builder = new PushButtonBuilder();
            return builder.BuildPushButton(this, sMethod);
        }
    }
}
