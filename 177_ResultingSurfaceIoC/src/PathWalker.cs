using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class PathWalker : ILineLoopGrouper
{
    private readonly ISpatialIndexBuilder controller_;

    private readonly IReleasable tasksController_;

    private Document document_;

    private Dictionary<ConnectedLine, int> apoloTriForChain_;

    private bool needToCloseDoc_;

    private int maxShift_;

    /// <summary>
    /// Only the injected services are stored here. The document and chain state are set when a walk
    /// runs.
    /// </summary>
    public PathWalker(ISpatialIndexBuilder controller, IReleasable tasksController)
    {
        this.controller_ = controller;
        this.tasksController_ = tasksController;
    }

    /// <summary>
    /// The direction in which a chain of connected lines is walked.
    /// </summary>
    public enum Direction
    {
        Forward, Backward
    }
}
