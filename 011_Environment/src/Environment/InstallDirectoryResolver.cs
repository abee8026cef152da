/*
 * Finds the file a ribbon button should point to by searching a folder beside the executing
 * assembly. That folder is the assembly's location with dllName removed, plus the button's
 * FolderName and a fixed suffix. A normalized tail selects a matching subfolder, or the last
 * subfolder when none matches. The first file that matches a pattern built from AssemblyName is
 * returned. When the folder does not exist, AssemblyName is returned unchanged.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.VisualBasic.CompilerServices;

namespace Environment
{
	internal sealed class InstallDirectoryResolver : PathResolverBase
	{
		public string ResolvePath(RibbonButtonBase ThisButton, string TestExtraTail = "", string dllName = "Environment.dll")
		{
			// Three specific tail values are folded into one common value before any search.
			if (Operators.CompareString(TestExtraTail, StringDecoder.jb(1483168955), false) == 0 || Operators.CompareString(TestExtraTail, StringDecoder.jb(1483168950), false) == 0 || Operators.CompareString(TestExtraTail, StringDecoder.jb(1483168929), false) == 0)
			{
				TestExtraTail = StringDecoder.jb(1483168860);
			}
			// Binary string comparison: any tail that sorts at or after this fixed value is
			// replaced by another fixed value, which caps the tail.
			if (Operators.CompareString(TestExtraTail, StringDecoder.jb(1483168855), false) >= 0)
			{
				TestExtraTail = StringDecoder.jb(1483168834);
			}
			// AssemblyName with a fixed substring removed becomes the middle of the file search
			// pattern.
			string value = ThisButton.AssemblyName.Replace(StringDecoder.jb(1483198093), string.Empty);
			string text = Assembly.GetExecutingAssembly().Location.Replace(dllName, string.Empty) + ThisButton.FolderName + StringDecoder.jb(1483168893);
			DirectoryInfo directoryInfo = new DirectoryInfo(text);
			string result;
			if (directoryInfo.Exists)
			{
				// The tail, wrapped in fixed text on both sides, is a wildcard pattern. If the
				// chosen folder holds no matching file, First throws InvalidOperationException,
				// and nothing here catches it.
				if (directoryInfo.GetDirectories(StringDecoder.jb(1483168885) + TestExtraTail + StringDecoder.jb(1483168885)).Count() > 0)
				{
					DirectoryInfo directoryInfo2 = directoryInfo.GetDirectories(StringDecoder.jb(1483168885) + TestExtraTail + StringDecoder.jb(1483168885)).First();
					result = directoryInfo2.GetFiles(StringDecoder.jb(1483168885) + value + StringDecoder.jb(1483168877)).First().FullName;
				}
				else
				{
					// No matching subfolder: fall back to the last subfolder listed. With no
					// subfolders at all the button folder itself is searched.
					DirectoryInfo directoryInfo2 = directoryInfo;
					if (directoryInfo.GetDirectories().Count() > 0)
					{
						directoryInfo2 = directoryInfo.GetDirectories().Last();
					}
					result = directoryInfo2.GetFiles(StringDecoder.jb(1483168885) + value + StringDecoder.jb(1483168877)).First().FullName;
				}
			}
			else
			{
				result = ThisButton.AssemblyName;
			}
			return result;
		}
	}
}
