/*
 * A RenderBase that works with Revit's DirectContext3D types, taking a curve source, render host,
 * preview renderer and view activator in its constructor. For each element id it keeps a cached
 * buffer, a visibility flag and an origin point. Alongside these it holds the curve list, an
 * enabled flag, a colour, the UI application and one object to lock on. RenderDataContext groups
 * line projectors with a view and a transform. RendererFilterCache has slots for filtering curves,
 * turning faces into meshes and turning points into vertex positions.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using MeshProcessing.Entities.DirectContextVisualisatorNS;

internal sealed class DirectDrawRenderer : RenderBase
{
	private readonly EnvCurveSource curveSource;

	private readonly RenderHost renderHost;

	private readonly IPreviewRenderer previewRenderer;

	private readonly IViewActivator viewActivator;

	/// <summary>
	/// The buffers, visibility and origins maps all share ElementId keys.
	/// </summary>
	private Dictionary<ElementId, MultiCachedBuffer> buffers;

	private IList<Autodesk.Revit.DB.Curve> curves;

	private Dictionary<ElementId, bool> visibility;

	private bool isEnabled;

	private Autodesk.Revit.DB.Color color;

	private Autodesk.Revit.UI.UIApplication uiApplication;

	private Dictionary<ElementId, XYZ> origins;

	private object syncRoot = new object();

	public DirectDrawRenderer(EnvCurveSource source, RenderHost host, IPreviewRenderer renderer, IViewActivator activator)
	{
		curveSource = source;
		renderHost = host;
		previewRenderer = renderer;
		viewActivator = activator;
	}

	private sealed class RenderContext
	{
		public Autodesk.Revit.DB.Curve curve;

		public RenderDataContext context;
	}

	[Serializable]
	private sealed class RendererFilterCache
	{
		public static readonly RendererFilterCache Instance = new RendererFilterCache();

		public static Func<Autodesk.Revit.DB.Curve, bool> CurveFilter;

		public static Func<Face, Mesh> FaceToMesh;

		public static Func<XYZ, VertexPosition> VertexPositioner;
	}

	private sealed class RenderDataContext
	{
		public IList<LinesProjector> lines;

		public View view;

		public Transform transform;
	}
}
