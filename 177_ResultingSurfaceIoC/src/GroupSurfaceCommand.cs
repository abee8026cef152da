/*
 * Collects the straight lines of one model group and turns them into triangle shapes in a Revit
 * document. Execute takes the active UI document or, failing that, opens the file at filepath. It
 * then finds the group tagged with this command's index, dedupes its lines, has the triangle
 * converter build triangles, and draws them. Close must be called after Execute; it closes the
 * document only when Execute opened it from the file.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class GroupSurfaceCommand : INamed
{
    /// <summary>
    /// Matched as text against each group's instance comments, and also used to build Name.
    /// </summary>
    private readonly int index;
    private readonly Autodesk.Revit.UI.UIApplication application;
    /// <summary>
    /// Set only in GetDocumentFromFile, so Close never closes a document the user already had
    /// active.
    /// </summary>
    private bool shouldCloseDocument;
    private readonly ITriangleConverter triangleConverter;
    private Document document;
    private string filepath;
    public string Name => $"Face-{index}";

    public StatusMessage Execute()
    {
        // Must run first: every later step reads the document field.
        document = GetDocument();
        Group group = FindGroup();
        IList<IRevitLine> revitLines = GetLines(group);
        IList<IRevitLine> notDuplicatedLines = GetNotDuplicatedLines(revitLines);
        IList<ITriangle> triangles = GetTriangles(notDuplicatedLines);
        new GeometryHelpers().CreateTriangleShapes(document, triangles, 1);
        return StatusMessage.CreateSucceeded();
    }

    private IList<ITriangle> GetTriangles(IList<IRevitLine> x)
    {
        // GetLines produces only EnvLine instances, so the OfType filter drops nothing coming from
        // Execute.
        return triangleConverter.ConvertToTriangles(document, x.OfType<EnvLine>().ToList());
    }

    private Group FindGroup()
    {
        // The first group whose comment equals the index text wins; index 3 matches "3" but not
        // "03". Groups with no such parameter or no value count as no match.
        return new FilteredElementCollector(document).OfClass(typeof(Group))
            .OfType<Group>().FirstOrDefault(m
                => m.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)?.AsString()?.Equals(index.ToString()) ?? false);
    }

    private IList<IRevitLine> GetLines(Group x)
    {
        // Members that are not curve elements, and curves that are not straight lines (arcs,
        // splines), are skipped.
        return x.GetMemberIds().Select(document.GetElement).OfType<CurveElement>().Select(m => m.GeometryCurve)
            .OfType<Line>().Select(n => (IRevitLine) new EnvLine(n)).ToList();
    }

    public void Close()
    {
        if (shouldCloseDocument)
        {
            // false closes without saving changes.
            document.Close(false);
        }
    }

    private Document GetDocument()
    {
        // The file is opened only when there is no active UI document.
        return GetDocumentFromCommandData() ?? GetDocumentFromFile();
    }

    private Document GetDocumentFromFile()
    {
        shouldCloseDocument = true;
        return application.Application.OpenDocumentFile(filepath);
    }

    private Document GetDocumentFromCommandData()
    {
        return application.ActiveUIDocument?.Document;
    }

    /// <summary>The lines, each kept once (the same line in either direction, within 1e-5).</summary>
    private static IList<IRevitLine> GetNotDuplicatedLines(IList<IRevitLine> lines)
    {
        var result = new List<IRevitLine>();
        foreach (var line in lines)
        {
            // The first occurrence is kept and later matches are dropped, so lines A→B then B→A
            // leave only A→B. Each line is compared with every line kept so far.
            if (!result.Any(kept => kept.AreSame(line, 1e-05)))
                result.Add(line);
        }
        return result;
    }
}
