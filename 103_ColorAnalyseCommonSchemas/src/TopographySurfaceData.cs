/*
 * Wraps one topography surface as an AnalysisSource, capturing at construction its meshes,
 * transformed by the link-instance transform, and its lower-offset parameter value. The getters
 * then return these cached values, so later edits to the surface are not reflected.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

internal sealed class TopographySurfaceData : AnalysisSource
{
	private readonly TopographySurface _topographySurface;
	private readonly IList<Mesh> _meshes;
	private readonly IList<XYZ> _colorAnalyzeProjectionPoints;
	private readonly double _coreElevation;
	private readonly Transform _transformLinkInstance;
	private readonly string _elementUniqueId;
	private readonly string _linkInstanceUniqueId;

	public TopographySurfaceData(TopographySurface topographySurface,
		Transform transformLinkInstance, 
		string linkInstanceUniqueId)
	{
		_elementUniqueId = topographySurface.UniqueId;
		_linkInstanceUniqueId = linkInstanceUniqueId;
		_topographySurface = topographySurface;
		_transformLinkInstance = transformLinkInstance;
		// Must follow the assignment of _transformLinkInstance, which GetMeshes reads to place the
		// geometry.
		_meshes = GetMeshes(topographySurface);
		_coreElevation = topographySurface.get_Parameter(BuiltInParameter.ROOM_LOWER_OFFSET)
			.AsDouble();
	}

	public override double GetOffset()
	{
		return _coreElevation;
	}

	public override string GetName()
	{
		return _elementUniqueId;
	}

	public override string GetUnit()
	{
		return _linkInstanceUniqueId;
	}

	private IList<Mesh> GetMeshes(TopographySurface topographySurface)
	{
		// Only Mesh objects at the top level of the transformed geometry are kept; solids and
		// other geometry objects are discarded.
		return (from item in topographySurface.get_Geometry(new Options())
			.GetTransformed(_transformLinkInstance)
			.OfType<Mesh>()
			select item).ToList<Mesh>();
	}

	public override IList<Mesh> GetMeshes()
	{
		return _meshes;
	}

	public override IList<XYZ> GetPoints()
	{
		return _colorAnalyzeProjectionPoints;
	}

	public override Element GetElement()
	{
		return _topographySurface;
	}
}
