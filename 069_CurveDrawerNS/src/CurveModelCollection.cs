/*
 * Keeps a list of BillboardDragTracker items and a drag callback that takes a CurveTypeKind and a
 * Revit point. ModelFilterCache holds a slot mapping a tracker to a GeometryModel3D.
 */
using System;
using System.Collections.Generic;
using HelixToolkit.Wpf.SharpDX;

internal sealed class CurveModelCollection
{
	private readonly List<BillboardDragTracker> trackers = new List<BillboardDragTracker>();

	private Action<CurveTypeKind, Autodesk.Revit.DB.XYZ> onDrag;

	[Serializable]
	private sealed class ModelFilterCache
	{
		public static readonly ModelFilterCache Instance = new ModelFilterCache();

		public static Func<BillboardDragTracker, GeometryModel3D> Mapper;
	}
}
