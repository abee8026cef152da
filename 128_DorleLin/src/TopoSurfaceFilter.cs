/*
 * Decides which elements can be picked. Topography surfaces, floors and roofs always pass, and
 * Toposolids pass only after CheckVersion found a version above 2023. isToposolidSupported starts
 * false, so until CheckVersion runs only the first three types pass.
 */
using System.Globalization;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed class TopoSurfaceFilter : IElementClassifier
{
	private bool isToposolidSupported;

	public void CheckVersion(UIApplication application)
	{
		int version = GetVersion(application);
		// For example, 2024 turns support on and 2023 leaves it off.
		isToposolidSupported = version > 2023;
	}

	public bool IsSupported(Element element)
	{
		if (!isToposolidSupported)
		{
			return false;
		}
		return IsToposolid(element);
	}

	public bool AllowElement(Element element)
	{
		if (element is global::Autodesk.Revit.DB.Architecture.TopographySurface || element is global::Autodesk.Revit.DB.Floor || element is global::Autodesk.Revit.DB.RoofBase)
		{
			return true;
		}
		if (isToposolidSupported)
		{
			return IsSupported(element);
		}
		return false;
	}

	private bool IsToposolid(Element element)
	{
		return element is Toposolid;
	}

	private int GetVersion(UIApplication application)
	{
		// A version string that does not parse falls back to 2020, which leaves Toposolid support
		// off.
		if (!int.TryParse(application.Application.VersionNumber, NumberStyles.Any, CultureInfo.InvariantCulture, out var result))
		{
			return 2020;
		}
		return result;
	}
}
