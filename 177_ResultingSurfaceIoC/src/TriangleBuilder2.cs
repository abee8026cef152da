/*
 * Triangulates a group of surface loops against a Revit document by splitting the group with the
 * injected partitioner and running one task per part. The outer log step is sized to the loop
 * count, and each loop adds a one-unit child step. Cancellation is checked through the releasable
 * before each loop and once after all tasks end, and when it is set an empty list replaces any
 * partial result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class TriangleBuilder2 : ITriangleBuilder2 {

    private readonly IReleasable operationCascadeCanceling;
    private readonly IPartitioner partitioner;
    private readonly INewLogger logger;
    /// <summary>
    /// Set at the start of each BuildTriangles call and read by every task of that call through
    /// Create(SurfaceLoop).
    /// </summary>
    private Autodesk.Revit.DB.Document revitModel;

    public TriangleBuilder2(IReleasable operationCascadeCanceling,
        IPartitioner partitioner, INewLogger logger)
    {
        this.operationCascadeCanceling = operationCascadeCanceling;
        this.partitioner = partitioner;
        this.logger = logger;
    }

    public IList<ITriangle> BuildTriangles(Autodesk.Revit.DB.Document revitModel, IList<SurfaceLoop> loopGroup)
    {
        SetRevitModel(revitModel);
        EnvStep step = logger.StartNewStep(loopGroup.Count);
        try
        {
            return CreateInParallel(loopGroup, step);
        }
        finally
        {
            // Runs even when Task.WaitAll throws an AggregateException from a failed task, so the
            // outer step is always finished.
            logger.FinishStep(step);
        }
    }

    private void SetRevitModel(Autodesk.Revit.DB.Document revitModel)
    {
        this.revitModel = revitModel;
    }

    private List<ITriangle> Create(IList<SurfaceLoop> loopGroup, EnvStep step)
    {
        List<ITriangle> verts = new List<ITriangle>();
        foreach (SurfaceLoop eachLoop in loopGroup)
        {
            if (IsOperationCanceled())
            {
                // Triangles this part already gathered are dropped.
                return new List<ITriangle>();
            }
            EnvStep newStep = logger.StartNewStep(1, step);
            IList<ITriangle> vertixToAdd = Create(eachLoop);
            verts.AddRange(vertixToAdd);
            logger.FinishStep(newStep);
        }
        return verts;
    }

    private IList<ITriangle> Create(SurfaceLoop loop)
    {
        return loop.Triangulate(revitModel);
    }

    private IList<ITriangle> CreateInParallel(IList<SurfaceLoop> loopGroup, EnvStep newStep)
    {
        IList<IList<SurfaceLoop>> loopParts = partitioner.Partition(loopGroup);
        Task<IList<ITriangle>>[] verTasks = new Task<IList<ITriangle>>[loopParts.Count];
        for (int i = 0; i < loopParts.Count; i++)
        {
            IList<SurfaceLoop> loopPart = loopParts[i];
            // Copying the part to a local makes each lambda capture its own part, whereas
            // capturing i would read its final value.
            verTasks[i] = new Task<IList<ITriangle>>(() => Create(loopPart, newStep));
            verTasks[i].Start();
        }
        Task[] mTasks = verTasks;
        Task.WaitAll(mTasks);

        if (IsOperationCanceled())
        {
            return new List<ITriangle>();
        }

        // Results join in partition order, whatever order the tasks finished in.
        return verTasks.SelectMany(vT => vT.Result).ToList();
    }

    private bool IsOperationCanceled()
    {
        return operationCascadeCanceling.IsReleased();
    }
}
