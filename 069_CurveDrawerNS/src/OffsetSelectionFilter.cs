/*
 * A Revit selection filter that admits every element and previews an offset of a source curve for
 * each hovered reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

internal sealed partial class OffsetSelectionFilter : ISelectionFilter
{
	private readonly CurveSettingsStore settingsStore;

	private readonly double baseOffset;

	private readonly XYZ referenceVector;

	private readonly Autodesk.Revit.DB.Curve sourceCurve;

	private Action<IList<Autodesk.Revit.DB.Curve>, double?> onPreview;

	public bool AllowElement(Element element)
	{
		return true;
	}

	public bool AllowReference(Reference reference, XYZ position)
	{
		try
		{
			// The hovered point is projected onto the settings plane. Its distance to the curve
			// minus baseOffset gives the offset, and the curve is offset by the negative of that
			// along referenceVector. Example: a distance of 5 and a baseOffset of 2 give offset 3,
			// which becomes CreateOffset(-3, ...).
			XYZ point = settingsStore.ProjectToPlane(reference.GlobalPoint);
			double offset = DistanceToCurve(point, sourceCurve) - baseOffset;
			Autodesk.Revit.DB.Curve offsetCurve = sourceCurve.CreateOffset(0.0 - offset, referenceVector);
			// Only a curve that passes the cache's IsValidCurve test reaches the preview list,
			// which is sent together with the offset.
			onPreview?.Invoke(new List<Autodesk.Revit.DB.Curve> { offsetCurve }.Where(OffsetFilterCache.Instance.IsValidCurve).ToList(), offset);
			// Returns true only when an offset curve was created.
			return (object)offsetCurve != null;
		}
		catch (Exception)
		{
			// Any exception from projection, distance or offset rejects the reference rather than
			// leaving the method.
			return false;
		}
	}

	[Serializable]
	private sealed partial class OffsetFilterCache
	{
		public static readonly OffsetFilterCache Instance = new OffsetFilterCache();

		public static Func<Autodesk.Revit.DB.Curve, bool> Filter;
	}
}
