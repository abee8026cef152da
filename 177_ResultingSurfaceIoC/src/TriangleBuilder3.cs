/*
 * Turns envelope lines into triangles. Each line is tessellated into points, and the smallest and
 * largest X or Y coordinate, widened by one unit on each side, gives one square range. Every line
 * is fed in order to a TriangleBuilder over that range, and the triangles it builds are returned.
 */
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class TriangleBuilder3 : ITriangleConverter
{
    private Document document;

    public TriangleBuilder3()
    {
    }

    public IList<ITriangle> ConvertToTriangles(Document document, IList<EnvLine> lines)
    {
        SetDocument(document);

        IList<EnvLine> copiedLines = CopyLines(lines);
        List<EnvPoint> points = copiedLines.SelectMany(line => line.Tessellate()).ToList();
        // For example, points (2,5) and (7,3) give minimum 1 and maximum 8. With no points at all,
        // Min and Max throw.
        double minimum = points.Min(point => Math.Min(point.X, point.Y)) - 1, maximum = points.Max(point => Math.Max(point.X, point.Y)) + 1;
        TriangleBuilder builder = new TriangleBuilder(document, minimum, maximum);
        for (int i = 0; i < copiedLines.Count; i++)
        {
            EnvLine line = copiedLines[i];
            builder.AddEnvelopeLine(line);
        }

        return builder.BuildTriangles();
    }

    private IList<EnvLine> CopyLines(IList<EnvLine> lines)
    {
        // ToList builds a new list holding the same line elements as the caller's list.
        List<EnvLine> copy = lines.ToList();
        return copy;
    }

    private void SetDocument(Document document) => this.document = document;
}
