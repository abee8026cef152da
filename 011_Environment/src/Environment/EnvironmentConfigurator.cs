/*
 * Sets up the add-in's ribbon tab around an UpdateChecker2 kept in SharedState.statusReporter.
 * NewVersionAndButton creates that reporter, so it must run before MessagesBeforeUpdate, which
 * reads it. When version info loads, NewVersionAndButton adds a panel with a help button and shows
 * a download prompt. Otherwise it may show an interface video form, and it shows a settings prompt
 * when an update is needed and auto-update is off. NewBitmapImage converts a GDI+ bitmap into a
 * WPF image source.
 */
using Autodesk.Revit.UI;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using updtr;

namespace Environment
{
	public class EnvironmentConfigurator : IConfigurator
	{
		public void NewVersionAndButton(UIControlledApplication uiConApp, string ApiTabName)
		{
			SharedState.statusReporter = new UpdateChecker2();
			if (SharedState.statusReporter.LoadVersionInfo())
            {
				RibbonPanel rb2p1 = uiConApp.CreateRibbonPanel(ApiTabName, StringDecoder.Decode(1483169042));
				PushButtonData buttonData1 = new HelpCommandButton().CreateButton(string.Empty, StringDecoder.Decode(1483168793));
				rb2p1.AddItem(buttonData1);
				SharedState.statusReporter.ShowDownloadPrompt();

			}
			else
			{
				clNewInterfaceVideo newInterfaceVideo = new clNewInterfaceVideo();
				// Compares the first two characters of the current version; Substring(0, 2) throws
				// if that string is shorter than two characters.
				if (Operators.CompareString(SharedState.statusReporter.currentVersion.Substring(0, 2), StringDecoder.Decode(1483169039), false) == 0 && !newInterfaceVideo.isOff())
				{
					// The reachability result, checked with a timeout argument of 10000, is the
					// only value handed to the form's constructor.
					bool newVers = WebAndYearHelper.IsWebAddressReachable(10000, StringDecoder.Decode(1483169080));
					frmNewInterfaceVideo frm = new frmNewInterfaceVideo(newVers);
					frm.Show();
				}
			}
			// LoadVersionInfo is called again here instead of reusing the first result, so this
			// branch follows the second call's answer.
			if (!SharedState.statusReporter.LoadVersionInfo() && SharedState.statusReporter.IsUpdateNeeded())
			{
				if (!SharedState.statusReporter.IsAutoUpdateEnabled())
				{
					SharedState.statusReporter.PromptSettingsIfOutdated();
				}
			}

		}


		public void MessagesBeforeUpdate(string ApiTabName)
		{
			if (clPermitionToNewVersion.isUpdtrExecLaunched)
			{
				MessageBox.Show(TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483169061)), ApiTabName);
			}
			if (!SharedState.statusReporter.LoadVersionInfo() && SharedState.statusReporter.IsUpdateNeeded())
			{
				// The second message appears only when an update is needed and either auto-update
				// is on or no update is pending.
				if (SharedState.statusReporter.IsAutoUpdateEnabled() || SharedState.statusReporter.HasNoPendingUpdate())
				{
					MessageBox.Show(TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483168496)), ApiTabName);
				}
			}

		}

		

		public object NewBitmapImage(Bitmap bitmap)
		{
			IntPtr hbitmap = bitmap.GetHbitmap();
			// Int32Rect.Empty selects the whole bitmap, so the source is not cropped.
			return Imaging.CreateBitmapSourceFromHBitmap(hbitmap, IntPtr.Zero,
													System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
		}


		void IConfigurator.GeneralDescription(UIControlledApplication uiConApp, string _dllPath, string _resPath, ref Dictionary<IThemeButton, RibbonItem> dicConfigure)
		{
			
		}
	}
}
