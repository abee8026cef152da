using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class ParallelTriangleBuilder : TriangleIntersector
{
	private readonly INewLogger logger;
	private readonly IPartitioner complex_creator;
	private Document document;

	public ParallelTriangleBuilder(INewLogger x, IPartitioner y)
	{
		logger = x;
		complex_creator = y;
	}

	public IList<ITriangle> GetTriangles(Document m_document,
		IList<ITriangle> top_triangles, IList<ITriangle> bottom_triangles)
	{
		set_document_for_export(m_document);
		// The step is sized by the number of top triangles, and the finally block finishes it even
		// when a chunk task throws.
		var step = logger.StartNewStep(top_triangles.Count);
		try
		{
			return GetMainTriangles(top_triangles, bottom_triangles, step);
		}
		finally
		{
			logger.FinishStep(step);
		}
	}

	private IList<ITriangle> GetMainTriangles(IList<ITriangle> top_triangles, IList<ITriangle> bottom_triangles,
		EnvStep step)
	{
		var vertexes_inverted = GetVertexesInverted(top_triangles);
		var outerManyTasksArray = new Task<IList<ITriangle>>[vertexes_inverted.Count];
		for (var i = 0; i < outerManyTasksArray.Length; i++)
		{
			// Copying the element into a local gives each lambda its own chunk instead of sharing
			// the loop variable.
			var chunk = vertexes_inverted[i];
			// Every chunk reads the same bottom_triangles list and step, so both are shared across
			// threads.
			outerManyTasksArray[i] = new Task<IList<ITriangle>>(() =>
				GetChunkTriangles(chunk, bottom_triangles, step));
			outerManyTasksArray[i].Start();
		}

		// WaitAll rethrows any chunk failure as an AggregateException; results are joined in chunk
		// order, not completion order.
		Task.WaitAll(outerManyTasksArray);
		return outerManyTasksArray.SelectMany(t => t.Result).ToList();
	}

	/// <summary>The top triangles in groups for the parallel tasks (the partitioner's groups).</summary>
	private IList<IList<ITriangle>> GetVertexesInverted(IList<ITriangle> top_triangles)
	{
		return complex_creator.Partition(top_triangles);
	}

	/// <summary>
	/// Each top triangle takes the lines where the bottom triangles near it cross it and is triangulated again
	/// along them (one crossed by none stays as it is).
	/// </summary>
	private IList<ITriangle> GetChunkTriangles(IList<ITriangle> chunk, IList<ITriangle> bottom_triangles, EnvStep step)
	{
		var bottomTree = new RTree.RTree<ITriangle>();
		foreach (var bottom in bottom_triangles)
			bottomTree.Add(bottom.Rectangle, bottom);

		var result = new List<ITriangle>();
		foreach (var top in chunk)
		{
			var tempStep = logger.StartNewStep(1, step);
			foreach (var bottom in bottomTree.Intersects(top.Rectangle).Where(b => b != top))
			{
				var points = top.GetIntersectionPoints(bottom);
				if (CollectionChecks.HasItems(points))
					top.AddIntersectionLines(points);
			}
			result.AddRange(top.RunConstrainedTriangulation(TriangulationMode.Accurate));
			logger.FinishStep(tempStep);
		}
		return result;
	}

	private void set_document_for_export(Document _doc)
	{
		document = _doc;
	}
}
