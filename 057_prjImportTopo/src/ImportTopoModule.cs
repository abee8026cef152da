using System;
using Autodesk.Revit.DB;
using Microsoft.Win32;

namespace prjImportTopo
{
	/// <summary>
	/// The import's module: the shared settings that the forks hand to clImportTopo, and the point
	/// comparison of XYZComparer.
	/// </summary>
	public static class ImportTopoModule
	{
		// clImportTopo reads its settings under this key of the current user.
		private const string sRegPath = "Software\\MB_Revit2024\\ImportTopo";

		/// <summary>
		/// Writes the setting where clImportTopo reads it, making the key if it is not there yet.
		/// </summary>
		public static void SetVariable(string name, string value)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(sRegPath))
			{
				key.SetValue(name, value);
			}
		}

		/// <summary>
		/// Points are equal when X, Y and Z agree rounded to the given number of decimals.
		/// </summary>
		public static bool xIsEqual(XYZ p1, XYZ p2, int digits)
		{
			return Math.Round(p1.X, digits) == Math.Round(p2.X, digits) & Math.Round(p1.Y, digits) == Math.Round(p2.Y, digits) & Math.Round(p1.Z, digits) == Math.Round(p2.Z, digits);
		}
	}
}
