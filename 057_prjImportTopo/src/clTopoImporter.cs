using System.Collections.Generic;
using Autodesk.Revit.Attributes;

using Autodesk.Revit.DB;

using Autodesk.Revit.UI;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace prjImportTopo
{
	/// <summary>
	/// Equality is decided by ImportTopoModule.xIsEqual with argument 2; the hash is constant so that points
	/// judged equal always share a bucket.
	/// </summary>
	public class XYZComparer : IEqualityComparer<XYZ>
	{
		public XYZComparer()
		{
		}

		public bool Equals(XYZ p1, XYZ p2)
		{
			bool equalsRet;

			if (ImportTopoModule.xIsEqual(p1, p2, 2))
			{
				equalsRet = true;
			}
			else
			{
				equalsRet = false;
			}

			return equalsRet;
		}

		public int GetHashCode(XYZ obj)
		{
			// A constant hash sends every point through Equals, making lookups linear but never
			// splitting near-equal points.
			return 0;
		}
	}

	[Transaction(TransactionMode.Manual)]
	[Regeneration(RegenerationOption.Manual)]
	public class clForkImportTopo : IExternalCommand
	{
		public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
		{

			// VersionNumber is parsed as a number, so 2024 and later hosts get
			// ImportPointTypes.TopographyDirect and earlier ones ImportPointTypes.Topography.
			if (Conversions.ToDouble(revit.Application.Application.VersionNumber) >= 2024d)
			{
				ImportTopoModule.SetVariable(ImportSettingNames.ImportPointType, ImportPointTypes.TopographyDirect);
			}
			else
			{
				ImportTopoModule.SetVariable(ImportSettingNames.ImportPointType, ImportPointTypes.Topography);
			}

			var importTopo = new clImportTopo();
			importTopo.Execute(revit, ref message, elements);

			return Result.Succeeded;
		}
	}

	[Transaction(TransactionMode.Manual)]
	[Regeneration(RegenerationOption.Manual)]
	public class clForkInsertFamily : IExternalCommand
	{
		public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
		{
			// Always sets ImportPointTypes.Points regardless of host version.
			ImportTopoModule.SetVariable(ImportSettingNames.ImportPointType, ImportPointTypes.Points);
			var importTopo = new clImportTopo();
			importTopo.Execute(revit, ref message, elements);

			return Result.Succeeded;
		}
	}
}
