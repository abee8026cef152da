/*
 * Renders a DelaunayMesher as an SVG string. The point bounds give one uniform scale, so the
 * larger of width and height spans svgSize minus twice the margin. The local CalculatePoint then
 * shifts, scales and flips each point so that larger Y draws higher. A first pass either fills
 * each triangle with a color averaged from its tags or outlines every distinct edge; optional
 * passes add flagged edges and one circle per triangle.
 */
using HomogeneousPoint = Point2; // 068's Point2 (X, Y, weight, break flag), the same point
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

internal static class SurfaceReports
{
    public static string ToSurfaceReport(this DelaunayMesher mesh, int svgSize, float margin, bool withTriangles, bool withLines, bool withVertices)
    {
        // Without points or triangles the bounds below would stay infinite, so a fixed placeholder
        // image is returned instead.
        if (mesh.GetPoints().Count == 0 || mesh.GetTriangles().Count == 0)
        {
            return @"<svg width=""128"" height=""128""><text x=""50"" y=""50"" font-size=""20"">Error: SVG</text></svg>";
        }

        double minX = double.MaxValue, maxX = double.MinValue, minY = double.MaxValue, maxY = double.MinValue;
        foreach (HomogeneousPoint vertex in mesh.GetPoints())
        {
            if (vertex.X < minX) minX = vertex.X;
            if (vertex.X > maxX) maxX = vertex.X;

            if (vertex.Y < minY) minY = vertex.Y;
            if (vertex.Y > maxY) maxY = vertex.Y;
        }

        // Example: svgSize 512, margin 16, X spanning 0..100 and Y 0..50 give range 480 / 100 =
        // 4.8, so the Y extent fills only half the drawable height.
        var range = (double)(svgSize - 2 * margin) / Math.Max(maxX - minX, maxY - minY);
        var svg = new StringBuilder(@"<svg width=""");
        svg.Append(svgSize);
        svg.Append(@""" height=""");
        svg.Append(svgSize);
        svg.Append(@""" xmlns=""http://www.w3.org/2000/svg"">");

        if (withTriangles)
        {
            foreach (TriangleTopology triangle in mesh.GetTriangles())
            {
                // VertexIndices index into the GetPoints list, which is fetched again for each
                // vertex.
                var pVertex = mesh.GetPoints()[triangle.VertexIndices[0]];
                var qVertex = mesh.GetPoints()[triangle.VertexIndices[1]];
                var rVertex = mesh.GetPoints()[triangle.VertexIndices[2]];
                (double pX, double pY) = CalculatePoint(pVertex.X, pVertex.Y);
                (double qX, double qY) = CalculatePoint(qVertex.X, qVertex.Y);
                (double rX, double rY) = CalculatePoint(rVertex.X, rVertex.Y);
                string color = PickColor(triangle.Tags);
                svg.Append(string.Format(CultureInfo.InvariantCulture, @"<path d=""M{0},{1} L{2},{3} L{4},{5} Z"" style=""fill:{6};""/>", pX, pY, qX, qY, rX, rY, color));
            }
        }
        else
        {
            // Edges are keyed by (smaller index, larger index), so an edge shared by two
            // triangles, seen as 7→3 and 3→7, becomes (3, 7) and is drawn once.
            var paintedLines = new HashSet<(int, int)>();
            svg.Append("<g stroke=\"black\" stroke-width=\"0.5\">");
            foreach (TriangleTopology triangle in mesh.GetTriangles())
            {
                for (int j = 0; j < 3; ++j)
                {
                    int p = triangle.VertexIndices[j];
                    int q = triangle.VertexIndices[(j + 1) % 3];
                    int minIdx = Math.Min(p, q);
                    int maxIdx = Math.Max(p, q);
                    if (!paintedLines.Add((minIdx, maxIdx))) continue;

                    var pVertex = mesh.GetPoints()[p];
                    var qVertex = mesh.GetPoints()[q];
                    (double pX, double pY) = CalculatePoint(pVertex.X, pVertex.Y);
                    (double qX, double qY) = CalculatePoint(qVertex.X, qVertex.Y);
                    svg.Append(string.Format(CultureInfo.InvariantCulture, @"<line x1=""{0}"" y1=""{1}"" x2=""{2}"" y2=""{3}""/>", pX, pY, qX, qY));
                }
            }
            svg.Append(ResourceStrings.Get(102801239));
        }

        if (withLines)
        {
            var paintedBoundaryLines = new HashSet<(int, int)>();
            svg.Append("<g stroke=\"black\" stroke-width=\"0.5\">");
            foreach (TriangleTopology triangle in mesh.GetTriangles())
            {
                for (int j = 0; j < 3; ++j)
                {
                    // Edge j runs from vertex j to vertex (j + 1) % 3, so j = 2 is the closing
                    // edge from vertex 2 back to vertex 0; only edges whose flag is set are drawn.
                    if (!triangle.EdgeFlags[j]) continue;

                    int p = triangle.VertexIndices[j];
                    int q = triangle.VertexIndices[(j + 1) % 3];
                    int minIdx = Math.Min(p, q);
                    int maxIdx = Math.Max(p, q);
                    if (!paintedBoundaryLines.Add((minIdx, maxIdx))) continue;

                    var pVertex = mesh.GetPoints()[p];
                    var qVertex = mesh.GetPoints()[q];
                    (double pX, double pY) = CalculatePoint(pVertex.X, pVertex.Y);
                    (double qX, double qY) = CalculatePoint(qVertex.X, qVertex.Y);
                    svg.Append(string.Format(CultureInfo.InvariantCulture, @"<line x1=""{0}"" y1=""{1}"" x2=""{2}"" y2=""{3}""/>", pX, pY, qX, qY));
                }
            }
            svg.Append("</g>");
        }

        if (withVertices)
        {
            foreach (TriangleTopology triangle in mesh.GetTriangles())
            {
                (double vX, double vY) = CalculatePoint(triangle.Mesh.centerX, triangle.Mesh.centerY);
                // The radius is a length, so it is only multiplied by range, with no margin shift
                // or flip.
                svg.Append(string.Format(CultureInfo.InvariantCulture, @"<circle cx=""{0}"" cy=""{1}"" r=""{2}""/>", vX, vY, Math.Sqrt(triangle.Mesh.radiusSquared) * range));
            }
        }

        svg.Append("</svg>");
        return svg.ToString();

        (double, double) CalculatePoint(double x, double y)
        {
            // Example with range 4.8, margin 16, minX and minY 0 and svgSize 512: point (10, 20)
            // maps to x 64 and y 512 − 112 = 400.
            var scaledX = (x - minX) * range + margin;
            var scaledY = (y - minY) * range + margin;
            return (scaledX, svgSize - scaledY);
        }
    }

    /// <summary>
    /// Averages the per-tag colors channel by channel; a triangle without tags is drawn gray.
    /// </summary>
    private static string PickColor(IList<int> group)
    {
        if (group.Count == 0) return "rgb(150, 150, 150)";

        float sumR = 0, sumG = 0, sumB = 0;
        foreach (var index in group)
        {
            var color = PickColor(index);
            // Each per-id color is "#RRGGBB", so channels are read as hex pairs at offsets 1, 3
            // and 5.
            int cR = Convert.ToInt32(color.Substring(1, 2), 16);
            int cG = Convert.ToInt32(color.Substring(3, 2), 16);
            int cB = Convert.ToInt32(color.Substring(5, 2), 16);
            sumR += cR;
            sumG += cG;
            sumB += cB;
        }

        // The int cast truncates, so an average of 121.5 becomes 121.
        int averageR = (int)(sumR / group.Count);
        int averageG = (int)(sumG / group.Count);
        int averageB = (int)(sumB / group.Count);
        return string.Format("rgb({0}, {1}, {2})", averageR, averageG, averageB);
    }

    private static string PickColor(int id)
    {
        // Successive ids step the hue by 137 degrees: id 0 → 0, id 1 → 137, id 2 → 274.
        float hue = (id * 137) % 360;
        float lightness = 0.95f, r, g, b;
        // With lightness 0.95, chroma and m are both 0.475, so each channel lies between 121 and
        // 242 and every color stays pale.
        var chroma = lightness * 0.5f;
        var secondC = chroma * (1 - Math.Abs((hue / 60) % 2 - 1));
        var m = lightness - chroma;
        if (hue < 60)
        {
            r = chroma; g = secondC; b = 0.0f;
        }
        else if (hue < 120)
        {
            r = secondC; g = chroma; b = 0.0f;
        }
        else if (hue < 180)
        {
            r = 0.0f; g = chroma; b = secondC;
        }
        else if (hue < 240)
        {
            r = 0.0f; g = secondC; b = chroma;
        }
        else if (hue < 300)
        {
            r = secondC; g = 0.0f; b = chroma;
        }
        else
        {
            r = chroma; g = 0.0f; b = secondC;
        }

        // Example for id 1: hue 137 takes the 120–180 branch, secondC ≈ 0.1346, giving 121, 242
        // and 155, which format as "#79F29B".
        int red = (int)((r + m) * 255), green = (int)((g + m) * 255), blue = (int)((b + m) * 255);
        string color = string.Format("#{0:X2}{1:X2}{2:X2}", red, green, blue);
        return color;
    }
}
