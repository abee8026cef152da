/*
 * Turns each hosted triangle set into a list of triangles through a PointSampler, keeping the
 * input order. The document is stored first and then used for every set. The cancellation token is
 * checked before each set.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class TriangulationBuilder : ISurfaceSlicer
{
    private readonly INewLogger newLogger;
    private readonly PointSampler getTriangles;
    private readonly IReleasable cancellationToken;
    /// <summary>
    /// Set only by Slice, so GetTriangles depends on Slice having run first in the same call.
    /// </summary>
    private Document doc;

    public TriangulationBuilder(INewLogger newLogger, PointSampler getTriangles, IReleasable cancellationToken)
    {
        this.newLogger = newLogger;
        this.getTriangles = getTriangles;
        this.cancellationToken = cancellationToken;
    }

    public IList<IList<ITriangle>> Slice(Document document, IList<HostedTriangleSet> triangleSets, SurfaceSelection selection)
    {
        SetDoc(document);
        return GetTrianglesSequence(triangleSets, selection);
    }

    private IList<IList<ITriangle>> GetTrianglesSequence(IList<HostedTriangleSet> polygons, SurfaceSelection project)
    {
        List<IList<ITriangle>> result = new List<IList<ITriangle>>();

        for (int i = 0; i < polygons.Count; i++)
        {
            HostedTriangleSet sequenceDto = polygons[i];

            // A release drops every set already finished and returns an empty list rather than
            // partial results.
            if (this.NeedToCancel())
            {
                return new List<IList<ITriangle>>();
            }

            // The index and total are passed along, for example index 2 of 5, together with the
            // stored document.
            IList<ITriangle> triangles = this.GetTriangles(sequenceDto, project, i, polygons.Count);
            result.Add(triangles);
        }

        return result;
    }

    private bool NeedToCancel()
    {
        return this.cancellationToken.IsReleased();
    }

    private IList<ITriangle> GetTriangles(HostedTriangleSet polygon, SurfaceSelection project, int i, int count)
    {
        return this.getTriangles.GetTriangles(doc, polygon, project, i, count);
    }

    private void SetDoc(Document doc)
    {
        this.doc = doc;
    }
}
