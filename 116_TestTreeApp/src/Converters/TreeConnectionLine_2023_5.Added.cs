using System;
using Autodesk.Revit.DB;
using TestTreeApp.UsersWindowWPF.MVVM.Entities;

namespace TestTreeApp { // the tree connection tool's own classes: other parts hold global classes of the same names
internal static partial class GeometryIntersections
{
	private sealed partial class PointSelectorCache
	{
		internal XYZ SelectPoint(IntersectionResult result) => result.XYZPoint;
	}
}
}
namespace Converters
{
	using TestTreeApp;
	internal sealed partial class FamilyNameConverter
	{
		private sealed partial class SelectorCache
		{
			internal string SelectFamilyName(EnvPlantingFamilies family) => family.Family.Name;
		}

		private sealed partial class ConversionState
		{
			internal bool MatchesName(EnvPlantingFamilies family) => family.SymbName == nameToMatch;
		}
	}

	internal sealed partial class MultiValueTextConverter
	{
		private sealed partial class TextSelectorCache
		{
			internal string SelectSplitPart(string part) => part.Trim();

			internal string SelectJoinPart(string part) => Localizer.Translate(part);
		}
	}
}
