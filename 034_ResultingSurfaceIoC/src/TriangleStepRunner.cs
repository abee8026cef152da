/*
 * Acts as the ITriangleMerger, using only a logger and a list partitioner. Its nested types pair a
 * logging step with a triangle list and the runner. Its selector turns each Task<IList<ITriangle>>
 * into a sequence of triangles, which is the shape needed to flatten results produced by several
 * tasks into one list.
 */
namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ResultingSurfaceIoC.Entities;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils;

internal sealed class TriangleStepRunner : ITriangleMerger
{
    /// <summary>
    /// Stores both services. No document is taken here.
    /// </summary>
    public TriangleStepRunner(
        INewLogger logger,
        IListPartitioner listPartitioner)
    {
        this.logger = logger;
        this.listPartitioner = listPartitioner;
    }

	class TriangleStepContext
	{
	    public EnvStep Step;

	    public IList<ITriangle> Triangles;

	    public TriangleStepOwner Owner;
	}

        [Serializable]
	class TriangleTaskSelectorCache
	{
	    /// <summary>
	    /// Maps one task of a triangle list to an enumerable of triangles, so many such tasks can
	    /// be flattened with SelectMany.
	    /// </summary>
	    public static Func<Task<IList<ITriangle>>, IEnumerable<ITriangle>> TriangleTaskSelector;

	    public static readonly TriangleTaskSelectorCache Instance = new TriangleTaskSelectorCache();
	}

	class TriangleStepOwner
	{
	    public TriangleStepRunner Owner;

	    public IList<ITriangle> Triangles;
	}

        private readonly INewLogger logger;

        private readonly IListPartitioner listPartitioner;

        /// <summary>
        /// Not set in the constructor, so it stays null until assigned elsewhere.
        /// </summary>
        private Document document;
}
