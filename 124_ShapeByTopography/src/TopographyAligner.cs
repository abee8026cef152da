using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

[Microsoft.VisualBasic.CompilerServices.StandardModule]
[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[System.Diagnostics.DebuggerNonUserCode]
[Microsoft.VisualBasic.HideModuleName]
internal sealed class AppResources {
	private static System.Resources.ResourceManager resourceManager;
	private static System.Globalization.CultureInfo resourceCulture;

	internal static System.Resources.ResourceManager GetResourceManager() {
		if (object.ReferenceEquals(resourceManager, null)) {
			resourceManager = new System.Resources.ResourceManager(StringDecoder.fb(-1035159434), typeof(AppResources).Assembly);
		}
		return resourceManager;
	}

	internal static System.Globalization.CultureInfo GetCulture() {
		return resourceCulture;
	}

	internal static void SetCulture(System.Globalization.CultureInfo culture) {
		resourceCulture = culture;
	}
}

internal sealed class CurveEqualityComparer : IEqualityComparer<Curve> {
	public bool Equals(Curve first, Curve second) {
		if (first.GetType() == typeof(Ellipse)) {
			return false;
		}
		if (second.GetType() == typeof(Ellipse)) {
			return false;
		}
		if (!first.IsCyclic && !second.IsCyclic) {
			if (GeometryHelpers.AreEqualIn3D(first.GetEndPoint(0), second.GetEndPoint(0), 2) && GeometryHelpers.AreEqualIn3D(first.GetEndPoint(1), second.GetEndPoint(1), 2)) {
				return true;
			}
			if (GeometryHelpers.AreEqualIn3D(first.GetEndPoint(0), second.GetEndPoint(1), 2) && GeometryHelpers.AreEqualIn3D(first.GetEndPoint(1), second.GetEndPoint(0), 2)) {
				return true;
			}
		}
		if (first.IsCyclic && second.IsCyclic) {
			Arc firstArc = (Arc)first;
			Arc secondArc = (Arc)second;
			if (GeometryHelpers.AreEqualIn3D(firstArc.GetEndPoint(0), secondArc.GetEndPoint(0), 2) && GeometryHelpers.AreEqualIn3D(firstArc.GetEndPoint(1), secondArc.GetEndPoint(1), 2) && GeometryHelpers.AreEqualIn3D(firstArc.Center, secondArc.Center, 2)) {
				return true;
			}
			if (GeometryHelpers.AreEqualIn3D(firstArc.GetEndPoint(0), secondArc.GetEndPoint(1), 2) && GeometryHelpers.AreEqualIn3D(firstArc.GetEndPoint(1), secondArc.GetEndPoint(0), 2) && GeometryHelpers.AreEqualIn3D(firstArc.Center, secondArc.Center, 2)) {
				return true;
			}
		}
		return false;
	}

	public int GetHashCode(Curve curve) {
		return 0;
	}
}

internal sealed class TopographyAligner {
	private static double maxAngleDegrees;

	public static void PruneCoveredPoints(ref List<XYZ> points, List<ShapeByTopography.clTriangle> triangles, List<CurveLoop> loops, double maxAngle) {
		maxAngleDegrees = maxAngle;
		double tolerance = 0.1;
		for (int index = checked(points.Count - 1); index >= 0; index = checked(index + -1)) {
			XYZ point = points[index];
			List<ShapeByTopography.clTriangle> touching = triangles
				.Where(triangle => triangle.lstiCurve
					.Select(curve => curve.GetEndPoint(0))
					.Any(corner => GeometryHelpers.AreEqualIn3D(corner, point, 10)))
				.ToList();
			if (touching.Count > 1 && !loops.Any(loop => loop.Any(curve => curve.Distance(point) < tolerance))) {
				XYZ normal = touching[0].CreatePlane().Normal;
				if (HaveSimilarNormals(touching, normal)) {
					points.RemoveAt(index);
				}
			}
		}
	}

	private static bool HaveSimilarNormals(List<ShapeByTopography.clTriangle> triangles, XYZ normal) {
		for (int index = 1; index <= triangles.Count - 1; index++) {
			if (GeometryHelpers.RadiansToDegrees(normal.AngleTo(triangles[index].CreatePlane().Normal)) > maxAngleDegrees) {
				return false;
			}
		}
		return true;
	}
}

namespace ShapeByTopography {
[Microsoft.VisualBasic.CompilerServices.StandardModule]
[Microsoft.VisualBasic.HideModuleName]
[System.Diagnostics.DebuggerNonUserCode]
internal sealed class SettingsAccessor {
	[System.ComponentModel.Design.HelpKeyword("My.Settings")]
	internal static ShapeByTopography.My.MySettings Settings {
		get {
			return ShapeByTopography.My.MySettings.GetInstance();
		}
	}
}

	public class AlignFaceItem {
		private string name = string.Empty;
		private AlignFaceType alignFaceItemType = AlignFaceType.FinishFaceTop;

		public AlignFaceItem(string name, AlignFaceType alignFaceType) {
			Name = name;
			AlignFaceItemType = alignFaceType;
		}

		public string Name {
			get {
				return name;
			}
			set {
				name = value;
			}
		}

		public AlignFaceType AlignFaceItemType {
			get {
				return alignFaceItemType;
			}
			set {
				alignFaceItemType = value;
			}
		}

		public enum AlignFaceType : int {
			FinishFaceTop = 0,
			FinishFaceBottom = 1,
			CoreTop = 2,
			CoreBottom = 3,
		}
	}
}
