/*
 * Holds three family names, for 2D, 3D and filled-region graphics, and a list of existing 2D
 * symbols, as plain get/set values. Everything starts null and the constructor sets nothing, so
 * callers must check for null before use.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Entities
{
	public class EnvAddedGraphics
	{
		private string _familyName2D = null;
		private string _familyName3D = null;
		private string _familyNameFilledRegion = null;
		/// <summary>
		/// Backs Existing2DSymbols; the setter stores the caller's list reference itself, so later
		/// changes to that list show through here.
		/// </summary>
		private List<string> _existingSymbols = null;

		public EnvAddedGraphics()
		{
		}

		public string FamilyName2D
		{
			get
			{
				return _familyName2D;
			}
			set
			{
				_familyName2D = value;
			}
		}

		public string FamilyName3D
		{
			get
			{
				return _familyName3D;
			}
			set
			{
				_familyName3D = value;
			}
		}

		public string FamilyNameFilledRegion
		{
			get
			{
				return _familyNameFilledRegion;
			}
			set
			{
				_familyNameFilledRegion = value;
			}
		}

		public List<string> Existing2DSymbols
		{
			get
			{
				return _existingSymbols;
			}
			set
			{
				_existingSymbols = value;
			}
		}
	}
}
