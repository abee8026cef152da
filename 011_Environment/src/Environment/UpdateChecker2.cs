/*
 * Checks whether a newer version is published and drives the update steps. It reads a version
 * string from the registry, scrapes a version from a web page, compares dotted versions and
 * matches installer names against a downloaded list. It also shows forms for prompts, progress and
 * running processes. The public fields carry state between calls. LoadVersionInfo and
 * IsUpdateAvailable fill currentVersion, which IsUpdateNeeded uses to build installerName.
 * DownloadUpdate then passes installerName to the progress form, so that order of calls matters.
 * Exceptions in the network and process code are swallowed and come back as false or empty.
 */
using System;
using System.Collections.Generic;
using Environment;
using Microsoft.VisualBasic.CompilerServices;
using Interaction = Microsoft.VisualBasic.Interaction;
using Process = System.Diagnostics.Process;
namespace Environment
{
	internal sealed class UpdateChecker2
	{
		public string currentVersion;
		public string latestVersion;
		public bool isDownloadPending;
		public string installerName;
		public string pendingInstallerPath;
		internal bool LoadVersionInfo()
		{
			// A throwaway TextBox is the target that LoadTextSetting fills; only its Text is read
			// back.
			System.Windows.Forms.TextBox versionBox = new System.Windows.Forms.TextBox();
			RegistryStore.LoadTextSetting(StringDecoder.jb(1483206403), versionBox, StringDecoder.jb(1483169222), StringDecoder.jb(1483169249));
			currentVersion = versionBox.Text;
			latestVersion = ScrapeVersionFromPage(StringDecoder.jb(1483169104));
			// The result is false when either version string is empty.
			return IsLatestVersionNewer();
		}
		internal bool IsUpdateAvailable(string s)
		{
			System.Windows.Forms.TextBox versionBox = new System.Windows.Forms.TextBox();
			RegistryStore.LoadTextSetting(StringDecoder.jb(1483206403), versionBox, StringDecoder.jb(1483169222), StringDecoder.jb(1483169249));
			currentVersion = versionBox.Text;
			// Argument order matters: the result is true when s has a lower major number than the
			// stored version.
			return Conversions.ToBoolean(IsMajorVersionBehind(s, currentVersion));
		}
		/// <summary>
		/// Only the first dotted part of each version is compared, as an integer. Example: "3.9"
		/// against "4.0" gives 3 &lt; 4, so true; "4.9" against "4.0" gives false. Empty input
		/// gives false, and a non-numeric major makes Conversions.ToInteger throw. The result is a
		/// boxed bool.
		/// </summary>
		public object IsMajorVersionBehind(string SetupVersion, string oldVersion)
		{
			object result;
			if (Operators.CompareString(SetupVersion, string.Empty, false) == 0 || Operators.CompareString(oldVersion, string.Empty, false) == 0)
			{
				result = false;
			}
			else
			{
				string[] array = SetupVersion.Split(new char[] { '.' });
				string[] array2 = oldVersion.Split(new char[] { '.' });
				int num = Conversions.ToInteger(array[0]);
				int num2 = Conversions.ToInteger(array2[0]);
				result = ((num < num2) ? ((object)true) : ((object)false));
			}
			return result;
		}
		internal bool HasNoPendingUpdate()
		{
			// True only when this registry value equals the same fixed value that the other
			// registry checks compare against.
			return Conversions.ToBoolean(Interaction.IIf(Operators.CompareString(RegistryStore.ReadStringValue(StringDecoder.jb(1483184307), StringDecoder.jb(1483169222), StringDecoder.jb(1483169257)), StringDecoder.jb(1483169249), false) == 0, (object)true, (object)false));
		}
		/// <summary>
		/// The URL is fixed; AddressOfFile is a marker searched for in the page text. The result is
		/// the text after the marker, starting one character past the first delimiter and ending
		/// before the next closing delimiter, then trimmed. A missing marker gives empty. A missing
		/// closing delimiter makes Substring throw, and the catch also returns empty.
		/// </summary>
		public static string ScrapeVersionFromPage(string AddressOfFile)
		{
			string text = string.Empty;
			try
			{
				System.Net.WebClient webClient = new System.Net.WebClient();
				text = webClient.DownloadString(StringDecoder.jb(1483184208));
				if (text.IndexOf(AddressOfFile) == -1)
				{
					text = string.Empty;
				}
				else
				{
					text = text.Substring(text.IndexOf(AddressOfFile));
					text = text.Substring(checked(text.IndexOf(StringDecoder.jb(1483184235)) + 1));
					text = text.Substring(0, text.IndexOf(StringDecoder.jb(1483184227)));
				}
				text = Microsoft.VisualBasic.Strings.Trim(text);
			}
			catch (Exception)
			{
				text = string.Empty;
			}
			return text;
		}
		/// <summary>
		/// Compares up to three dotted parts numerically, padding shorter lists with a fixed filler
		/// part and ignoring parts past the third. Example: latest "2.1.0" against current "2.0.5"
		/// has equal majors and minors 1 &gt; 0, so true. An empty version on either side gives
		/// false.
		/// </summary>
		private bool IsLatestVersionNewer()
		{
			bool result;
			if (Operators.CompareString(latestVersion, string.Empty, false) == 0 || Operators.CompareString(currentVersion, string.Empty, false) == 0)
			{
				result = false;
			}
			else
			{
				List<string> list = System.Linq.Enumerable.ToList(latestVersion.Split(new char[] { '.' }));
				List<string> list2 = System.Linq.Enumerable.ToList(currentVersion.Split(new char[] { '.' }));
				while (list.Count < 3)
				{
					list.Add(StringDecoder.jb(1483169257));
				}
				while (list2.Count < 3)
				{
					list2.Add(StringDecoder.jb(1483169257));
				}
				int num = Conversions.ToInteger(list[0]);
				int num2 = Conversions.ToInteger(list2[0]);
				if (num > num2)
				{
					result = true;
				}
				else if (num < num2)
				{
					result = false;
				}
				else
				{
					num = Conversions.ToInteger(list[1]);
					num2 = Conversions.ToInteger(list2[1]);
					if (num > num2)
					{
						result = true;
					}
					else if (num < num2)
					{
						result = false;
					}
					else
					{
						num = Conversions.ToInteger(list[2]);
						num2 = Conversions.ToInteger(list2[2]);
						// Equal third parts end here too, so identical versions do not count as
						// newer.
						if (num > num2)
						{
							result = true;
						}
						else
						{
							result = false;
						}
					}
				}
			}
			return result;
		}
		internal void ShowDownloadPrompt()
		{
			string value = RegistryStore.ReadStringValue(StringDecoder.jb(1483169232), StringDecoder.jb(1483169222), StringDecoder.jb(1483169257));
			string value2 = RegistryStore.ReadStringValue(StringDecoder.jb(1483184144), StringDecoder.jb(1483169222), StringDecoder.jb(1483169257));
			// The form opens unless both registry values equal the fixed value. The first value is
			// also handed to the form.
			if (Operators.CompareString(value, StringDecoder.jb(1483169249), false) != 0 || Operators.CompareString(value2, StringDecoder.jb(1483169249), false) != 0)
			{
				Environment.frmDownloadNewVersion frmDownloadNewVersion = new Environment.frmDownloadNewVersion(latestVersion, value);
				// The form is shown without blocking, and TopMost is set after it appears.
				frmDownloadNewVersion.Show();
				frmDownloadNewVersion.TopMost = true;
			}
		}
		internal bool ConfirmRevitClosed()
		{
			bool result;
			// Only more than one matching process triggers the dialog; zero or one returns true
			// without asking.
			if (Process.GetProcessesByName(StringDecoder.jb(1483169188)).Length > 1)
			{
				Environment.frmRevitProcessesList frmRevitProcessesList = new Environment.frmRevitProcessesList();
				result = (frmRevitProcessesList.ShowDialog() == System.Windows.Forms.DialogResult.OK);
			}
			else
			{
				result = true;
			}
			return result;
		}
		internal bool ShowDownloadProgress()
		{
			// The progress form runs modally with an empty installer name, and the method returns
			// true whatever the dialog outcome.
			Environment.frmProgressDownLoad frmProgressDownLoad = new Environment.frmProgressDownLoad(string.Empty);
			frmProgressDownLoad.ShowDialog();
			System.Windows.Forms.Application.DoEvents();
			return true;
		}
		internal bool CloseRevitProcesses()
		{
			bool result;
			try
			{
				Process[] processesByName = Process.GetProcessesByName(StringDecoder.jb(1483169188));
				int num = processesByName.Length;
				for (int i = 0; i < num; i = checked(i + 1))
				{
					// CloseMainWindow only requests a close and does not wait, so true means the
					// requests were sent, not that the processes exited.
					processesByName[i].CloseMainWindow();
				}
				result = true;
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}
		internal bool IsUpdateNeeded()
		{
			try
			{
				// A text list is fetched, two fixed substrings are stripped, and the rest is split
				// on a separator into candidate installer names.
				System.IO.Stream responseStream = System.Net.WebRequest.Create(StringDecoder.jb(1483184134)).GetResponse().GetResponseStream();
				List<string> list = System.Linq.Enumerable.ToList(new System.IO.StreamReader(responseStream).ReadToEnd().Replace(StringDecoder.jb(1483169588), string.Empty).Replace(StringDecoder.jb(1483169574), string.Empty)
					.Split(new string[1] { StringDecoder.jb(1483168980) }, StringSplitOptions.None));
				string empty = string.Empty;
				// A registry flag chooses which marker the page scrape uses to find the target
				// version.
				if (Operators.CompareString(RegistryStore.ReadStringValue(StringDecoder.jb(1483184586), StringDecoder.jb(1483169222), StringDecoder.jb(1483169257)), StringDecoder.jb(1483169249), false) == 0)
				{
					empty = ScrapeVersionFromPage(StringDecoder.jb(1483184624));
				}
				else
				{
					empty = ScrapeVersionFromPage(StringDecoder.jb(1483184540));
				}
				// First candidate: a name joining the current and target versions. An exact match
				// in the list means an update is needed.
				installerName = currentVersion + StringDecoder.jb(1483184516) + empty + StringDecoder.jb(1483184573);
				int num = checked(list.Count - 1);
				for (int i = 0; i <= num; i = checked(i + 1))
				{
					if (Operators.CompareString(installerName, list[i], false) == 0)
					{
						return true;
					}
				}
				// No update when the target equals the current version, or when IsVersionGreater
				// reports the current version as higher.
				if (AreVersionsEqual(currentVersion, empty))
				{
					return false;
				}
				if (SharedState.IsVersionGreater(currentVersion, empty))
				{
					return false;
				}
				// Second candidate: a name built from the target version alone.
				installerName = StringDecoder.jb(1483184552) + empty + StringDecoder.jb(1483184573);
				int num3 = checked(list.Count - 1);
				for (int j = 0; j <= num3; j = checked(j + 1))
				{
					if (Operators.CompareString(installerName, list[j], false) == 0)
					{
						return true;
					}
				}
			}
			catch (Exception)
			{
				// Any network, parse or conversion failure is reported as no update needed.
				return false;
			}
			return false;
		}
		private bool AreVersionsEqual(string Version1, string Version2)
		{
			bool result;
			if (Operators.CompareString(Version1, string.Empty, false) == 0 || Operators.CompareString(Version2, string.Empty, false) == 0)
			{
				result = false;
			}
			else
			{
				List<string> list = System.Linq.Enumerable.ToList(Version1.Split(new char[] { '.' }));
				List<string> list2 = System.Linq.Enumerable.ToList(Version2.Split(new char[] { '.' }));
				while (list.Count < 3)
				{
					list.Add(StringDecoder.jb(1483169257));
				}
				while (list2.Count < 3)
				{
					list2.Add(StringDecoder.jb(1483169257));
				}
				int i = 0;
				while (true)
				{
					int num = Conversions.ToInteger(list[i]);
					int num2 = Conversions.ToInteger(list2[i]);
					if (num != num2)
					{
						result = false;
						break;
					}
					i = checked(i + 1);
					if (i > 2)
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}
		internal void PromptSettingsIfOutdated()
		{
			string value = RegistryStore.ReadStringValue(StringDecoder.jb(1483184144), StringDecoder.jb(1483169222), StringDecoder.jb(1483169257));
			string value2 = RegistryStore.ReadStringValue(StringDecoder.jb(1483169232), StringDecoder.jb(1483169222), StringDecoder.jb(1483169257));
			// This reads the same two keys as ShowDownloadPrompt, in swapped order. The form is
			// skipped when both match the fixed value, or when HasNoPendingUpdate is true.
			if ((Operators.CompareString(value, StringDecoder.jb(1483169249), false) == 0 && Operators.CompareString(value2, StringDecoder.jb(1483169249), false) == 0) || HasNoPendingUpdate())
			{
				return;
			}
			Environment.frmUpdateSettings frmUpdateSettings = new Environment.frmUpdateSettings();
			frmUpdateSettings.Show();
		}
		internal void DownloadUpdate()
		{
			// A fixed value goes into the key that IsAutoUpdateEnabled reads. The modal form then
			// uses installerName from IsUpdateNeeded.
			RegistryStore.WriteValue(StringDecoder.jb(1483205658), StringDecoder.jb(1483169222), StringDecoder.jb(1483169257));
			new Environment.frmProgressDownLoad(installerName).ShowDialog();
			System.Windows.Forms.Application.DoEvents();
		}
		public bool IsAutoUpdateEnabled()
		{
			return Conversions.ToBoolean(Interaction.IIf(Operators.CompareString(RegistryStore.ReadStringValue(StringDecoder.jb(1483205658), StringDecoder.jb(1483169222), StringDecoder.jb(1483169257)), StringDecoder.jb(1483169249), false) == 0, (object)true, (object)false));
		}
		public bool IsRevitRunning()
		{
			// Same process count rule as ConfirmRevitClosed, but no form is shown.
			bool result = Process.GetProcessesByName(StringDecoder.jb(1483169188)).Length > 1;
			return result;
		}
		internal void KillRevitProcesses()
		{
			try
			{
				Process[] processesByName = Process.GetProcessesByName(StringDecoder.jb(1483169188));
				int num = processesByName.Length;
				for (int i = 0; i < num; i = checked(i + 1))
				{
					// Kill ends each process without a close request. An exception stops the loop
					// silently, so later processes keep running.
					processesByName[i].Kill();
				}
			}
			catch (Exception)
			{
			}
		}
		internal void RunUpdater()
		{
			// No state from this class is passed to the runner.
			updtr.Runner.RunUpdtrExec();
		}
	}
}
