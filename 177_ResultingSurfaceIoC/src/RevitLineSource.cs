/*
 * Turns the triangle sets of a surface into one list of contour lines. Each set's lines are
 * offset: by zero for the set hosted on the selected surface, and by the selection's horizontal
 * offset less a fixed amount for every other set. The lines are then converted to the tool's own
 * lines and handed to the flattener as a three-level list (sets, line lists, lines), and its
 * result is returned. ResolveLines stores the document first so the flattener gets the caller's
 * document.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class RevitLineSource : ILineResolver
{
    private readonly ICurveLoopBuilder curveLoopBuilder;
    private readonly ILineFlattener lineFlattener;
    private Document document;

    public RevitLineSource(ICurveLoopBuilder curveLoopBuilder, ILineFlattener lineFlattener)
    {
        this.curveLoopBuilder = curveLoopBuilder;
        this.lineFlattener = lineFlattener;
    }

    public IList<IRevitLine> ResolveLines(Document document, IList<HostedTriangleSet> triangleSets, SurfaceSelection selection)
    {
        SetDocument(document);
        IList<IList<IList<EnvLine>>> lineGroups = GetLineGroups(triangleSets, selection);
        return lineFlattener.CreateBufferContour(this.document, lineGroups).Cast<IRevitLine>().ToList();
    }

    private void SetDocument(Document document)
    {
        this.document = document;
    }

    private IList<IList<IList<EnvLine>>> GetLineGroups(IList<HostedTriangleSet> triangleSets, SurfaceSelection selection)
    {
        return triangleSets.Select(triangleSet => GetLineGroups(triangleSet, selection)).ToList();
    }

    private IList<IList<EnvLine>> GetLineGroups(HostedTriangleSet triangleSet, SurfaceSelection selection)
    {
        // Example: a HorizontalOffset of 0.5 gives 0.5 − 0.006561679790026247 =
        // 0.493438320209973753 for a set hosted elsewhere.
        double offset = triangleSet.GetHostElementId() == selection.GetSurfaceId()
            ? 0d
            : selection.GetSettings().HorizontalOffset - 0.006561679790026247;
        return triangleSet.GetOffsetLines(offset).Select(lines => ToEnvLines(lines)).ToList();
    }

    /// <summary>The lines as the tool's own lines (others are drawn again between their ends).</summary>
    private static IList<EnvLine> ToEnvLines(IList<IRevitLine> lines)
    {
        // An EnvLine is passed on as the same object; any other line is replaced by a new EnvLine
        // between its two end points.
        return lines.Select(line => line as EnvLine ?? new EnvLine(line.GetEndPoint(0), line.GetEndPoint(1))).ToList();
    }
}
