/*
 * Builds excavation surfaces as lists of triangle layers from a set of hosted triangle sets,
 * running the same layering pipeline once or twice. BuildSurfaces records the document and UI
 * application, then runs CreateLayers on every set not hosted on the selected surface: it slices
 * the sets into layers, heals each layer, then re-triangulates all layers along environment lines.
 * Unless the mode ignores existing surfaces, a second pass adds the first pass's layers as
 * host-less sets. If that result is connected, existing-type triangles are removed; otherwise the
 * selection switches to ignore-existing and the output information is filled from a new builder.
 * The releasable service is polled between stages so that cancellation yields empty lists, and
 * other helpers tag triangles with ExcavationType values under height bounds written onto the
 * shared selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

#region input
using Document = Autodesk.Revit.DB.Document;

#endregion

internal sealed partial class ExcavationSurfaceBuilder : ISurfaceBuilderBatch
{
    private readonly PointSampler pointSampler;
    private readonly ITriangulationService triangulationService;
    private readonly IInitializable initializer;
    private readonly ITriangleRelation triangleRelation;
    private readonly ISurfaceSlicer surfaceSlicer;
    private readonly INewLogger newLoggerServices;
    private readonly ILineResolver lineResolver;
    private readonly IReleasable releasable;
    /// <summary>
    /// Shared by CutAndCreateTriangles, which loads it with one layer's triangles on each call and
    /// disposes it when that call ends.
    /// </summary>
    private readonly TriangleFilter2 containmentFilter;
    private readonly IBuilderFactory builderFactory;
    private readonly ITranslator translator;
    /// <summary>
    /// Set together with uiApp by SetDoc at the start of BuildSurfaces; every helper that passes
    /// doc relies on that having happened first.
    /// </summary>
    private Document doc;
    private readonly ITriangleFilter triangleFilter;
    private UIApplication uiApp;

    public IList<IList<ITriangle>> BuildSurfaces(SurfaceSelection creationInformation,
        IList<HostedTriangleSet> elements, SelectionResult outPutInformation)
    {
        // No input gives an empty result before the document is read, so SetDoc is not needed on
        // that path.
        if (elements.Any() is false) return new List<IList<ITriangle>>();
        SetDoc(creationInformation.GetUiApplication());
        var triangleBetweenLines = GetTriangleBetweenLines(creationInformation, elements);
        // Cancellation during the first pass yields an empty list rather than a partial one.
        if (IsOperationCanceled()) return new List<IList<ITriangle>>();
        // In IgnoreExisting mode the first pass is the answer; no second pass or connectivity
        // check runs.
        if (IsIgnoreExisting(creationInformation)) return triangleBetweenLines;
        return GetResults(triangleBetweenLines, creationInformation, elements, outPutInformation);
    }

    private IList<IList<ITriangle>> GetResults(IList<IList<ITriangle>> triangleBetweenLines,
        SurfaceSelection creationInformation, IList<HostedTriangleSet> elements, SelectionResult outPutInformation)
    {
        // Sets hosted on the selected surface stay out, as in the first pass; the first pass's
        // layers take part instead, wrapped by MergeElementsWith as sets with an invalid host id.
        var otherElements = elements
            .Where(c => c.GetHostElementId() != creationInformation.GetSurfaceId()).ToList();
        var tinsTask = new Task<IList<IList<ITriangle>>>(() =>
            CreateLayers(creationInformation, MergeElementsWith(triangleBetweenLines, otherElements)));
        // Start then Wait blocks the caller until CreateLayers finishes on a pool thread, so the
        // stages still run in order; an exception thrown inside surfaces from Wait wrapped in an
        // AggregateException.
        tinsTask.Start();
        tinsTask.Wait();
        var tins = tinsTask.Result;
        // Connectivity is judged over all layers flattened into one list; when they do not
        // connect, the second-pass result is dropped and FinishExistingSurfaces returns the
        // first-pass layers.
        if (IsConnected(tins) is false)
            return FinishExistingSurfaces(triangleBetweenLines, creationInformation, outPutInformation);
        return RemoveExistingTriangles(tins, creationInformation);
    }

    private IList<IList<ITriangle>> GetTriangleBetweenLines(SurfaceSelection creationInformation,
        IList<HostedTriangleSet> elements)
    {
        var otherElements = elements
            .Where(c => c.GetHostElementId() != creationInformation.GetSurfaceId()).ToList();
        var trianglesTask = new Task<IList<IList<ITriangle>>>(() => CreateLayers(creationInformation, otherElements));
        trianglesTask.Start();
        trianglesTask.Wait();
        return trianglesTask.Result;
    }

    private void SetDoc(UIApplication uiApp)
    {
        doc = uiApp.ActiveUIDocument.Document;
        this.uiApp = uiApp;
    }

    private bool IsOperationCanceled()
    {
        return releasable.IsReleased();
    }

    /// <summary>
    /// Three stages, each followed by a cancellation check: slicing into per-element layers,
    /// healing each layer on its own, then re-triangulating the merged layers against environment
    /// lines.
    /// </summary>
    private IList<IList<ITriangle>> CreateLayers(SurfaceSelection creationInformation,
        IList<HostedTriangleSet> elements)
    {
        var triangleLists = GetTrianglesFromLines(creationInformation, elements);
        if (IsOperationCanceled()) return new List<IList<ITriangle>>();
        var trianglesRecFromLines = CreateTrianglesWithSteps(triangleLists, elements, creationInformation);
        if (IsOperationCanceled()) return new List<IList<ITriangle>>();
        return MergeResults(trianglesRecFromLines, creationInformation, triangleLists);
    }

    /// <summary>
    /// The layers' triangles, merged, triangulated again along the lines that the resolver finds around them (with the
    /// slope connection, the environment is expanded).
    /// </summary>
    private IList<IList<ITriangle>> MergeResults(IList<IList<ITriangle>> trianglesRecFromLines,
        SurfaceSelection creationInformation, IList<IList<ITriangle>> triangleLists)
    {
        var triangles = MergeTriangles(trianglesRecFromLines);
        var envLines = GetEnvLinesFromTriangles(creationInformation, trianglesRecFromLines, triangleLists);
        return CreateTrianglesByLines(triangles, triangleLists, envLines,
            creationInformation.GetSettings().EnableSlopeConnection);
    }

    /// <summary>The log's name of the layer steps.</summary>
    private string GetStepName()
    {
        // The same translated name labels the outer logging step and is formatted into each
        // per-layer step name.
        return translator.Translate(ResultingSurfaceIoC.Entities.MultilangManagerNS.MultiLangKey.TxtCreatingExcavationProfiles);
    }

    private IList<IList<ITriangle>> GetTrianglesFromLines(SurfaceSelection creationInformation,
        IList<HostedTriangleSet> elements)
    {
        return surfaceSlicer.Slice(doc, elements, creationInformation);
    }

    private IList<IList<ITriangle>> CreateTrianglesWithSteps(IList<IList<ITriangle>> triangleLists,
        IList<HostedTriangleSet> elements, SurfaceSelection creationInformation)
    {
        // One logger step wraps the whole loop, sized by the number of layers.
        var step = newLoggerServices.StartNewStep(GetStepName(), triangleLists.Count, null);
        var result = CreateTriangleLists(triangleLists, elements, creationInformation);
        newLoggerServices.FinishStep(step);
        return result;
    }

    private IList<IList<ITriangle>> CreateTriangleLists(IList<IList<ITriangle>> triangleLists,
        IList<HostedTriangleSet> elements, SurfaceSelection creationInformation)
    {
        var results = new List<IList<ITriangle>>();
        // Layer i is paired with elements[i] by position, so the slicer's output is taken to be in
        // the same order as the sets it was given.
        for (var i = 0; i < triangleLists.Count; i++)
        {
            if (IsOperationCanceled()) return new List<IList<ITriangle>>();
            // The format string receives the step name, the 1-based layer number and the layer
            // count, so the third of five layers passes 3 and 5; the 2 matches the two one-unit
            // steps CreateTriangleOrPoint opens.
            var step = newLoggerServices.StartNewStep(
                string.Format(ResourceStrings.GetString(81269478), GetStepName(), i + 1, triangleLists.Count), 2, null);
            var triangles = CreateTriangleOrPoint(triangleLists[i], elements[i], creationInformation);
            newLoggerServices.FinishStep(step);
            results.Add(triangles);
        }

        return results;
    }

    private IList<ITriangle> CreateTriangleOrPoint(IList<ITriangle> triangles, HostedTriangleSet element,
        SurfaceSelection creationInformation)
    {
        var step = newLoggerServices.StartNewStep(1, null);
        // A null set gives InvalidElementId, which is then stamped on every produced triangle.
        var revEl = element?.GetHostElementId() ?? ElementId.InvalidElementId;
        var filteredTriangles = triangleFilter.Filter(doc, triangles, false);
        newLoggerServices.FinishStep(step);
        if (IsOperationCanceled()) return new List<ITriangle>();
        step = newLoggerServices.StartNewStep(1, null);
        // The filtered triangles are healed while the unfiltered ones are passed as the set to
        // expand; points are created only when slope connection is off.
        var newTriangles = CreateTriangles(filteredTriangles, triangles,
            !creationInformation.GetSettings().EnableSlopeConnection, revEl);
        newLoggerServices.FinishStep(step);
        if (IsOperationCanceled()) return new List<ITriangle>();
        // Both the host id and the cap host id are overwritten, so every triangle of the layer
        // reports the set it came from.
        foreach (var tri in newTriangles)
        {
            tri.HostElementId = revEl;
            tri.CapHostId = revEl;
        }

        return newTriangles;
    }

    private IList<ITriangle> CreateTriangles(IList<ITriangle> triangles, IList<ITriangle> trianglesToExpand,
        bool createPoints, ElementId hostId)
    {
        return triangulationService.HealSourceTree(doc, triangles, trianglesToExpand, createPoints, hostId);
    }

    private IList<ITriangle> FilterTriangles(IList<ITriangle> triangles, int index)
    {
        return triangleFilter.Filter(doc, triangles, false);
    }

    private bool IsIgnoreExisting(SurfaceSelection creationInformation)
    {
        return creationInformation.GetSettings().CreationMode.Equals(Model.CreationMode.IgnoreExisting);
    }

    private IList<IList<ITriangle>> CreateTrianglesByLines(IList<ITriangle> triangles,
        IList<IList<ITriangle>> layers, IList<EnvLine> envLines, bool expandEnvironment)
    {
        return triangulationService.HealSourceTree(doc, triangles, layers.SelectMany(c => c).ToList(), envLines,
            true, false, expandEnvironment);
    }

    private IList<ITriangle> MergeTriangles(IList<IList<ITriangle>> tinTri)
    {
        return tinTri.SelectMany(c => c).ToList();
    }

    private IList<EnvLine> GetEnvLinesFromTriangles(SurfaceSelection creationInformation,
        IList<IList<ITriangle>> tinTri, IList<IList<ITriangle>> layers)
    {
        var step = newLoggerServices.StartNewStep(1, null);
        var elements = GetElementsFromTriangles(tinTri, layers);
        // The resolver receives a clone of the selection rather than creationInformation itself.
        var selection = creationInformation.Clone();
        // Only EnvLine results are kept; any other line type the resolver returns is dropped.
        var envLines = lineResolver.ResolveLines(doc, elements, selection).OfType<EnvLine>().ToList();
        newLoggerServices.FinishStep(step);
        return envLines;
    }

    private IList<HostedTriangleSet> GetElementsFromTriangles(IList<IList<ITriangle>> tinTri,
        IList<IList<ITriangle>> layers)
    {
        return tinTri.Select(c => CreateElement(c, layers)).ToList();
    }

    private HostedTriangleSet CreateElement(IList<ITriangle> triangles, IList<IList<ITriangle>> layers)
    {
        // The host id comes from the first triangle; an empty list gets InvalidElementId.
        return new HostedTriangleSet(GetTrianglesInLayer(triangles, layers), doc,
            triangles.FirstOrDefault()?.HostElementId ?? ElementId.InvalidElementId);
    }

    private IList<ITriangle> GetTrianglesInLayer(IList<ITriangle> triangles, IList<IList<ITriangle>> layers)
    {
        if (triangles.Any() is false) return new List<ITriangle>();
        // Picks the first non-empty layer that shares at least one triangle with the input, and
        // keeps only that layer's Resulting triangles as the containment reference.
        var layerTriangles = layers.Select(c => c.ToList())
            .Where(c => c.Any())
            .FirstOrDefault(c => c.Intersect(triangles).Any())
            .Where(c => c.ExcavationType == ExcavationType.Resulting)
            .ToList();
        // Non-Resulting triangles pass through untouched; Resulting ones survive only if
        // CutAndCreateTriangles finds them inside the reference layer. Except also collapses
        // duplicate entries in the Resulting list.
        var keptTriangles = triangles.Where(c => c.ExcavationType != ExcavationType.Resulting).ToList();
        var otherTriangles = triangles.Except(keptTriangles).ToList();
        var insideTriangles = CutAndCreateTriangles(otherTriangles, layerTriangles);
        return keptTriangles.Concat(insideTriangles).ToList();
    }

    private IList<ITriangle> CutAndCreateTriangles(IList<ITriangle> tin, IList<ITriangle> enl)
    {
        // The using block disposes the shared filter when the call ends, and each call first loads
        // it with ResetTriangles, so no reference set carries over between calls.
        using (containmentFilter)
        {
            containmentFilter.ResetTriangles(enl);
            return tin.Where(IsInsideFilter).ToList();
        }
    }

    private bool IsInsideFilter(ITriangle triangle)
    {
        // A triangle counts as inside when the filter finds a surface point for its center; a null
        // answer means outside.
        return containmentFilter.FindNearestSurfacePoint(triangle.Center, true, true) != null;
    }

    private bool IsConnected(IList<IList<ITriangle>> tins)
    {
        return triangleRelation.IsConnected(doc, tins.SelectMany(c => c).ToList());
    }

    private IList<IList<ITriangle>> GetResults(IList<ITriangle> trianglesToChange, IList<ITriangle> tin, bool expandEnvironment)
    {
        return triangulationService.HealSourceTree(doc, trianglesToChange, tin, expandEnvironment);
    }

    private IList<HostedTriangleSet> MergeElementsWith(IList<IList<ITriangle>> tinTri,
        List<HostedTriangleSet> elements)
    {
        // First-pass layers come first, each as a host-less set, followed by the other sets
        // unchanged.
        return GetElementsFrom(tinTri).Concat(elements).ToList();
    }

    private IList<HostedTriangleSet> GetElementsFrom(IList<IList<ITriangle>> tinTri)
    {
        return tinTri.Select(CreateALineFromPoints).ToList();
    }

    private SurfaceSelection CloneSelection(SurfaceSelection creationInformation)
    {
        return creationInformation.Clone();
    }

    private (double Z, double MaxZ) GetMinMax(SurfaceSelection creationInformation,
        IList<IList<ITriangle>> triangleLists)
    {
        var envPoints = creationInformation.GetEnvPoints();
        var points = triangleLists
            .SelectMany(c => c.SelectMany(f => f.Points))
            .Concat(envPoints)
            .ToList();
        // Widens the range by one unit each way past every triangle point and environment point,
        // so points at Z 3 and 10 give (2, 11). With no points at all, Min throws.
        var Z = points.Min(c => c.Z) - 1;
        var MaxZ = points.Max(c => c.Z) + 1;
        return (Z, MaxZ);
    }

    private IList<ITriangle> GetTrianglesFromLines(IList<HostedTriangleSet> elements, double z,
        double maxZ, SurfaceSelection creationInformation, IList<IList<ITriangle>> trianglesToChange)
    {
        // Four groups are concatenated in this order: bounded triangles tagged Resulting or
        // Existing, the cut groups, the given new triangles retagged as Resulting, and the
        // triangles of sets hosted on the surface tagged Existing.
        return GetResultingTriangles(elements, z, maxZ, creationInformation)
            .Concat(GetCutTriangles(elements, z, maxZ, creationInformation))
            .Concat(SetExcavationTypeAsResultingForTheNewTriangles(trianglesToChange))
            .Concat(GetExistingTriangles(elements, creationInformation))
            .ToList();
    }

    private IList<ITriangle> GetResultingTriangles(IList<HostedTriangleSet> elements, double z, double maxZ,
        SurfaceSelection creationInformation)
    {
        // Both calls write to the shared selection, so the bounds set here remain until
        // GetCutTriangles overwrites them.
        creationInformation.ApplyUpperBound(maxZ);
        creationInformation.ApplyLowerBound(z);
        var triangles = elements
            .SelectMany((element, index) => pointSampler.GetTriangles(doc, element, creationInformation, index, elements.Count))
            .Where(c => c != null)
            .ToList();
        // Triangles hosted on the selected surface become Resulting; all others become Existing.
        foreach (var triangle in triangles)
            triangle.ExcavationType = triangle.HostElementId == creationInformation.GetSurfaceId()
                ? ExcavationType.Resulting
                : ExcavationType.Existing;
        return triangles;
    }

    private IList<ITriangle> GetCutTriangles(IList<HostedTriangleSet> elements, double z, double maxZ,
        SurfaceSelection creationInformation)
    {
        // The bounds are swapped compared with GetResultingTriangles: the upper bound takes the
        // low value and the lower bound takes the high one.
        creationInformation.ApplyUpperBound(z);
        creationInformation.ApplyLowerBound(maxZ);
        var triangles = elements
            .SelectMany((element, index) => pointSampler.GetTriangles(doc, element, creationInformation, index, elements.Count))
            .Where(c => c != null)
            .ToList();
        // Surface triangles become ResultingCut; others become ExistingCut.
        foreach (var triangle in triangles)
            triangle.ExcavationType = triangle.HostElementId == creationInformation.GetSurfaceId()
                ? ExcavationType.ResultingCut
                : ExcavationType.ExistingCut;
        return triangles;
    }

    private static IList<ITriangle> SetExcavationTypeAsResultingForTheNewTriangles(
        IList<IList<ITriangle>> tinnedTriangles)
    {
        var tempTriangles = tinnedTriangles.SelectMany(c => c).ToList();
        // Retags in place, so the triangles held in tinnedTriangles change as well as those in the
        // returned list.
        foreach (var triangle in tempTriangles) triangle.ExcavationType = ExcavationType.Resulting;
        return tempTriangles;
    }

    private IList<ITriangle> GetExistingTriangles(IList<HostedTriangleSet> elements,
        SurfaceSelection creationInformation)
    {
        // Only sets hosted on the selected surface contribute, and all of their triangles are
        // marked Existing.
        var triangles = elements
            .Where(c => c.GetHostElementId() == creationInformation.GetSurfaceId())
            .SelectMany(c => c.GetTriangles())
            .ToList();
        foreach (var triangle in triangles) triangle.ExcavationType = ExcavationType.Existing;
        return triangles;
    }

    private IList<ITriangle> FilterAllTriangles(IList<ITriangle> triangles)
    {
        return triangleFilter.Filter(doc, triangles, true);
    }

    private IList<IList<ITriangle>> FinishExistingSurfaces(IList<IList<ITriangle>> triangleLists,
        SurfaceSelection creationInformation, SelectionResult outPutInformation)
    {
        try
        {
            // The timer is paused around initialization and the builder call, and the finally
            // block resumes it on every exit, including the early return and exceptions.
            newLoggerServices.StopTimer();
            // If the document cannot be initialized, an empty list is returned and neither the
            // selection nor the output is changed.
            if (initializer.TryInitialize(doc) is false) return new List<IList<ITriangle>>();
            // The mode change must come before SetCreationModeIfExistCase so the factory builds
            // for IgnoreExisting.
            creationInformation.SetCreationMode(Model.CreationMode.IgnoreExisting);
            SetCreationModeIfExistCase(outPutInformation, creationInformation);
            return triangleLists;
        }
        finally
        {
            newLoggerServices.ContinueTimer();
        }
    }

    private void SetCreationModeIfExistCase(SelectionResult outPutInformation, SurfaceSelection creationInformation)
    {
        // Depends on uiApp set by SetDoc; the builder's surface context is copied into the
        // caller's output object.
        var existSurfaces = builderFactory.CreateBuilder(creationInformation).GetSurfaceContext(uiApp);
        outPutInformation.CopyFrom(existSurfaces);
    }

    private IList<IList<ITriangle>> RemoveExistingTriangles(IList<IList<ITriangle>> triangleLists,
        SurfaceSelection creationInformation)
    {
        // ModifyExisting keeps every triangle. The other modes that reach here lose their
        // Existing, ExistingCut and ExistingFill triangles, and any layer left empty is dropped.
        if (creationInformation.GetSettings().CreationMode.Equals(Model.CreationMode.ModifyExisting))
            return triangleLists;
        return triangleLists.Select(c => RemoveExisting(c)).Where(c => c.Any()).ToList();
    }

    private IList<ITriangle> RemoveExisting(IList<ITriangle> triangles)
    {
        var existingTypes = new List<ExcavationType>
        {
            ExcavationType.Existing, ExcavationType.ExistingCut, ExcavationType.ExistingFill
        };
        return triangles.Where(c => existingTypes.Contains(c.ExcavationType) is false).ToList();
    }

    private HostedTriangleSet CreateALineFromPoints(IList<ITriangle> triLine)
    {
        // The set carries InvalidElementId, so the wrapped layer has no host element.
        return new HostedTriangleSet(triLine, doc, ElementId.InvalidElementId);
    }
}
