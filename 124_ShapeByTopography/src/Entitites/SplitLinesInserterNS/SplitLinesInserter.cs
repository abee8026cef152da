/*
 * Draws split lines on an element's slab shape editor along given lines, using the editor's
 * existing vertices as endpoints. Insert loads all vertices into an R-tree and, for each line,
 * keeps the vertices found in the line's box that also lie on the line, ordered along it. It then
 * joins each consecutive pair of those vertices, and lines with no matching vertex are skipped.
 */
using System.Collections.Generic;
using System.Linq;
using RTree;
namespace ShapeByTopography.Entitites.SplitLinesInserterNS;

public class SplitLinesInserter
{
    Autodesk.Revit.DB.Document document;

    public SplitLinesInserter() { }

    public void Insert(Autodesk.Revit.DB.Document document, clElmnt element, IList<Autodesk.Revit.DB.Line> splitLines)
    {
        this.document = document;
        RtreeManager brtreeManager = new();
        List<Autodesk.Revit.DB.SlabShapeVertex> allvertices = element.slabShapeEditor.SlabShapeVertices.Cast<Autodesk.Revit.DB.SlabShapeVertex>().
                                        ToList();
        RTree<Autodesk.Revit.DB.SlabShapeVertex> tree = brtreeManager.CreateRTreeFromSlabVertices(allvertices, 1E-03);
        IList<IList<Autodesk.Revit.DB.SlabShapeVertex>> points = new List<IList<Autodesk.Revit.DB.SlabShapeVertex>>();
        foreach (Autodesk.Revit.DB.Line line in splitLines)
        {
            Rectangle rectangle = brtreeManager.GetRectangle(line, 1E-03);
            // Vertices are sorted by projection parameter, so vertices at parameters 0, 2 and 5
            // yield the pairs (0, 2) and (2, 5).
            List<Autodesk.Revit.DB.SlabShapeVertex> fittedvertices = tree.Intersects(rectangle).Where(f => IsOnLine(f, line))
                                      .OrderBy(f => GetParameter(f, line)).
                                      ToList();
            if (!CollectionHelper.HasItems(fittedvertices))
            {
                continue;
            }
            points.Add(fittedvertices);
        }
        // When no line matched a vertex, the editor is not enabled and the document is left
        // unchanged.
        if (points.Any() == false)
        {
            return;
        }
        Autodesk.Revit.DB.SlabShapeEditor editor = element.slabShapeEditor;
        if (editor.IsEnabled == false)
        {
            editor.Enable();
            document.Regenerate();
        }

        foreach (IList<Autodesk.Revit.DB.SlabShapeVertex> point in points)
        {
            // A list with a single vertex draws nothing, because the loop test is 0 <= -1.
            for (int i = 0; i <= point.Count - 2; i++)
            {
                editor.DrawSplitLine(point[i], point[i + 1]);
            }

        }

    }
    double GetParameter(Autodesk.Revit.DB.SlabShapeVertex vertex, Autodesk.Revit.DB.Line line)
    {
        double param = line.Project(vertex.Position).Parameter;
        return param;

    }
    bool IsOnLine(Autodesk.Revit.DB.SlabShapeVertex vertex, Autodesk.Revit.DB.Line line)
    {
        try
        {
            Autodesk.Revit.DB.XYZ projected = line.Project(vertex.Position).XYZPoint;
            // A vertex counts as on the line when its nearest point on the line is closer than
            // 1e-5; a failed projection counts as off the line.
            if (projected.DistanceTo(vertex.Position) < 1e-5)
            {
                return true;
            }
        }
        catch
        {
            return false;
        }
        return false;
    }
}
