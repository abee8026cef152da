using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Win32;

namespace Cls_ChooseGrid
{
	/// <summary>
	/// The grid chooser's module: the product named in its log, the document's grid types, the window that picks
	/// among them, and the registry where the chosen grid types (one value each, under the next free number) and the
	/// settings (one named value each) are kept under the current user.
	/// </summary>
	public static class Mdl_ChooseGrid
	{
		private const string GridTypesKey = "Software\\Cls_ChooseGrid\\GridTypes";

		private const string SettingsKey = "Software\\Cls_ChooseGrid\\Settings";

		public static List<Element> Lst_GridType = new List<Element>();

		public static string ProductName => Assembly.GetExecutingAssembly().GetName().Name;

		public static string ProductVersion => Assembly.GetExecutingAssembly().GetName().Version.ToString();

		/// <summary>Fills Lst_GridType with the document's grid types; true when there is one.</summary>
		public static bool Lst_GridType_Fill(Document doc)
		{
			Lst_GridType = new FilteredElementCollector(doc).OfClass(typeof(GridType)).ToElements().ToList();
			return Lst_GridType.Count > 0;
		}

		/// <summary>The grid type of that name; true when the document has one.</summary>
		public static bool GridType_Get(Document doc, string name, ref GridType gridType)
		{
			gridType = new FilteredElementCollector(doc).OfClass(typeof(GridType)).Cast<GridType>().FirstOrDefault(t => t.Name == name);
			return gridType != null;
		}

		/// <summary>Opens the window that picks the grid types; true when it was closed with its OK (which closes it
		/// without a dialog result, so its own flag tells).</summary>
		public static bool Load_ChooseFamily(List<Element> gridTypes, Document doc, UIApplication uiapp)
		{
			Frm_ChooseFamily form = new Frm_ChooseFamily(gridTypes, doc, uiapp.Application, uiapp);
			form.ShowDialog();
			return System.Convert.ToBoolean(form.OkFlag);
		}

		/// <summary>Keeps a chosen grid type's name, once.</summary>
		public static bool Rgs_Add(string value)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(GridTypesKey))
			{
				string[] names = key.GetValueNames();
				if (names.Any(n => (key.GetValue(n) as string) == value))
				{
					return true;
				}
				int index = 0;
				while (names.Contains(index.ToString()))
				{
					index++;
				}
				key.SetValue(index.ToString(), value);
				return true;
			}
		}

		/// <summary>Keeps a setting under its name.</summary>
		public static bool Rgs_Add(string value, string name)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
			{
				key.SetValue(name, value);
				return true;
			}
		}

		/// <summary>Reads a setting; value is left as it was when there is none.</summary>
		public static bool Rgs_Get(ref string value, string name)
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SettingsKey))
			{
				object stored = key?.GetValue(name);
				if (stored == null)
				{
					return false;
				}
				value = stored.ToString();
				return true;
			}
		}

		/// <summary>Adds the kept grid type names to the list; false when none is kept.</summary>
		public static bool Rgs_Fill_Values(ref List<string> values)
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(GridTypesKey))
			{
				string[] names = key?.GetValueNames() ?? new string[0];
				values.AddRange(names.Select(n => key.GetValue(n)?.ToString()).Where(v => v != null));
				return names.Length > 0;
			}
		}

		/// <summary>Forgets a chosen grid type's name.</summary>
		public static bool Rgs_Remove(string value)
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(GridTypesKey, true))
			{
				foreach (string name in key?.GetValueNames() ?? new string[0])
				{
					if ((key.GetValue(name) as string) == value)
					{
						key.DeleteValue(name);
					}
				}
				return true;
			}
		}

		/// <summary>A grid type in the window's list, shown by its name.</summary>
		public class ListBoxGridType
		{
			public ListBoxGridType(Element element, Document doc, bool isType)
			{
				Element = element;
				Id = element.Id;
				Name = element.Name;
			}

			public Element Element { get; }

			public ElementId Id { get; }

			public string Name { get; }

			public override string ToString()
			{
				return Name;
			}
		}

		/// <summary>A grid type in the picker's list, shown by its name.</summary>
		public class symInfo : ListBoxGridType
		{
			public symInfo(Element element, Document doc, bool isType) : base(element, doc, isType)
			{
			}
		}
	}
}
