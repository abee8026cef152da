/*
 * Saves and loads triangles, groups of lines, points and number lists as plain-text files,
 * converting between Revit XYZ values and the tool's EnvPoint, line and triangle types. Two text
 * layouts are used. The triangle-list and line-group methods put one point per line as
 * semicolon-separated fields. The single-triangle, line-file and point methods write points as
 * space-separated "x y z" through the private ToString helpers, joined by '#', and read them back
 * through GetTriangle and ReadPoint. Each writer starts from an empty file before appending, so a
 * file must be read back by the reader of the same layout.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class SurfaceFileStore : ITriangleExporter
{
    public void WriteTriangles(string path, IList<ITriangle> triangles)
    {
        // Deleting and then recreating the file empties it, so the appends below do not add to an
        // earlier run's content.
        if (File.Exists(path))
            File.Delete(path);
        
        File.Create(path).Dispose();

        foreach (var triangle in triangles)
        {
            // Each vertex gets its own line with a trailing ';', written in invariant culture:
            // (1.5, 2, -3) becomes "1.5;2;-3;".
            File.AppendAllText(path, triangle.Points[0].X.ToString(CultureInfo.InvariantCulture) + ";" + triangle.Points[0].Y.ToString(CultureInfo.InvariantCulture) + ";" + triangle.Points[0].Z.ToString(CultureInfo.InvariantCulture) + ";\n");
            File.AppendAllText(path, triangle.Points[1].X.ToString(CultureInfo.InvariantCulture) + ";" + triangle.Points[1].Y.ToString(CultureInfo.InvariantCulture) + ";" + triangle.Points[1].Z.ToString(CultureInfo.InvariantCulture) + ";\n");
            File.AppendAllText(path, triangle.Points[2].X.ToString(CultureInfo.InvariantCulture) + ";" + triangle.Points[2].Y.ToString(CultureInfo.InvariantCulture) + ";" + triangle.Points[2].Z.ToString(CultureInfo.InvariantCulture) + ";\n");
        }

    }

    public IList<ITriangle> ReadTriangles(string path)
    {
        var triangles       = new List<ITriangle>();

        using (var fileStream = File.OpenRead(path))
        using (var streamReader = new StreamReader(fileStream, Encoding.UTF8, true, 128))
        {
            var counter = 0;
            var points = new List<EnvPoint>();

            // ReadLine returns null at end of file, which ends the loop.
            while (streamReader.ReadLine() is { } line)
            {
                // "1.5;2;-3;" splits into "1.5", "2", "-3" and an empty field, and the empty field
                // is dropped before parsing.
                var doubles = line.Split(';')
                    .Where(a => !string.IsNullOrEmpty(a))
                    .Select(a => a.Trim())
                    .Select(a => double.Parse(a, CultureInfo.InvariantCulture))
                    .ToList();

                // A line with fewer than three numbers, such as a blank line, makes this indexing
                // throw.
                points.Add(new EnvPoint(doubles[0], doubles[1], doubles[2]));

                counter++;
                // Every three point lines form one triangle. Points left over at the end of the
                // file, for example the seventh of seven lines, are dropped.
                if (counter != 3) continue;

                triangles.Add(new SurfaceTriangle(points));

                counter = 0;
                // A fresh list is started rather than clearing the old one, so the list already
                // passed to SurfaceTriangle is left as it was.
                points = new List<EnvPoint>();
            }

        }

        return triangles;
    }

    public void WriteLines(string path, IList<List<IRevitLine>> lines)
    {
        // When no file exists, the first AppendAllText creates it.
        if (File.Exists(path))
        {
            File.Delete(path);
            File.Create(path).Dispose();
        }
        
        foreach (var line in lines)
        {
            foreach (var envLine in line)
            {
                // Endpoints are formatted by interpolation with the current culture and no
                // trailing ';'. ReadLines parses them with the current culture as well.
                File.AppendAllText(path, $"{envLine.GetEndPoint(0).X};{envLine.GetEndPoint(0).Y};{envLine.GetEndPoint(0).Z}\n");
                File.AppendAllText(path, $"{envLine.GetEndPoint(1).X};{envLine.GetEndPoint(1).Y};{envLine.GetEndPoint(1).Z}\n");
            }

            // The blank line closes one group of lines.
            File.AppendAllText(path, "\n");
        }
    }

    /// <summary>
    /// This takes no path. It always reads Lines.txt from the folder of the executing assembly.
    /// </summary>
    public IList<List<IRevitLine>> ReadLines()
    {
        var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        if (path is null) return new List<List<IRevitLine>>( );

        var fullpath = Path.Combine(path, "Lines.txt");

        // Lines from every group are collected into one flat list, and the return wraps them as a
        // single group.
        var lines     = new List<IRevitLine>();
        using (var fileStream = File.OpenRead(fullpath))
        using (var streamReader = new StreamReader(fileStream, Encoding.UTF8, true, 128))
        {
            var counter = 0;
            var points = new List<EnvPoint>();

            while (streamReader.ReadLine() is { } line)
            {
                var doubles = line.Split(';')
                    .Where(a => !string.IsNullOrEmpty(a))
                    .Select(a => a.Trim())
                    .Select(double.Parse)
                    .ToList();
                // The empty line written after each group holds no point.
                if (doubles.Count == 0) continue;

                points.Add(new EnvPoint(doubles[0], doubles[1], doubles[2]));

                counter++;
                // Every two point lines form one line, built through the factory taken from
                // DependencyContainer.
                if (counter != 2) continue;

                lines.Add(DependencyContainer.GetLineFactory().CreateLine(points[0], points[1]));

                counter = 0;
                points = new List<EnvPoint>();
            }

        }

        return new List<List<IRevitLine>>(){ lines };
    }

    public void WriteTriangleInFile(string path, ITriangle triangle)
    {
        if (File.Exists(path))
            File.Delete(path);

        File.Create(path).Dispose();


        // The first line holds the three vertices as "x y z#x y z#x y z". Each following line
        // holds one intersection line's two endpoints.
        File.AppendAllText(path, string.Join("#", triangle.Points.Select(p => ToString(p.ToXYZ())).ToList() ) + System.Environment.NewLine);
        foreach (var line in triangle.IntersectionLines)
        {
            // Enumerable.Range(0, 2) supplies the endpoint indexes 0 and 1.
            File.AppendAllText(path, string.Join("#", Enumerable.Range(0, 2).Select(line.GetEndPoint).Select(p => ToString(p.ToXYZ())).ToList()) + System.Environment.NewLine );
        }
    }

    public ITriangle ReadTriangleFromFile(string path)
    {

        // A missing file yields null, not an empty triangle.
        if (!File.Exists(path)) return null;

        ITriangle triangle;
        
        using (var fileStream = File.OpenRead(path))
        using (var streamReader = new StreamReader(fileStream, Encoding.UTF8, true, 128))
        {
            var firstLine = streamReader.ReadLine();
            // An empty file makes firstLine null, and GetTriangle then throws.
            triangle = new SurfaceTriangle(GetTriangle(firstLine));

            var lines = new List<IRevitLine>();

            while (streamReader.ReadLine() is { } line)
            {
                var points = GetTriangle(line);
                // Only the first two points of each later line are used.
                var newLine = new EnvLine(points[0], points[1]);
                lines.Add(newLine);
            }

            triangle.IntersectionLines = lines;
        }

        return triangle;
    }

    public void WriteLinesInFile(string path, IList<IRevitLine> lines)
    {
        if (File.Exists(path)) 
            File.Delete(path);

        File.Create(path).Dispose();
        
        foreach (var line in lines)
        {
            File.AppendAllText(path, string.Join("#", Enumerable.Range(0, 2).Select(line.GetEndPoint).Select(p => ToString(p.ToXYZ())).ToList()) + System.Environment.NewLine );
        }
    }

    public IList<IRevitLine> ReadLineFromFile(int ThreadId)
     {
        // For thread id 5 the file name is "IntersectionLine_5.txt", and it is passed to the
        // string overload below.
        var fileName = $"IntersectionLine_{ThreadId}.txt";
        var filePath = Path.Combine("C:", fileName);

        return ReadLineFromFile(filePath);
    }

    public IList<IRevitLine> ReadLineFromFile(string path)
    {
        // A missing file gives an empty list, not an exception.
        if (!File.Exists(path)) return new List<IRevitLine>();
        var lines = new List<IRevitLine>();

        using (var fileStream = File.OpenRead(path))
        using (var streamReader = new StreamReader(fileStream, Encoding.UTF8, true, 128))
        {
            while (streamReader.ReadLine() is { } line)
            {
                var points = GetTriangle(line);
                var newLine = new EnvLine(points[0], points[1]);
                lines.Add(newLine);
            }
        }

        return lines;
    }

    public void WritePoints(string path, IList<XYZ> points)
    {

        if (File.Exists(path))
            File.Delete(path);

        File.Create(path).Dispose();


        // One point per line with no newline after the last, so the reader gets no trailing blank
        // line.
        var lines       = points.Select(p => ToString(p)).ToList();
        var content     = string.Join(System.Environment.NewLine, lines);
        File.AppendAllText(path, content);
    }


    public IList<EnvPoint> ReadPoints(string path)
    {
        if (!File.Exists(path)) return new List<EnvPoint>();
        var points = new List<EnvPoint>();

        using (var fileStream = File.OpenRead(path))
        using (var streamReader = new StreamReader(fileStream, Encoding.UTF8, true, 128))
        {
            while (streamReader.ReadLine() is { } line)
            {
                // ReadPoint throws on a blank or malformed line rather than skipping it.
                var point = ReadPoint(line);
                if (point is { }) points.Add(point);
            }
        }

        return points;
    }

    public IList<double> ReadDoubles(string path)
    {
        if (!File.Exists(path)) return new List<double>();
        var result = new List<double>();

        using (var fileStream = File.OpenRead(path))
        using (var streamReader = new StreamReader(fileStream, Encoding.UTF8, true, 128))
        {
            while (streamReader.ReadLine() is { } line)
            {
                // NumberStyles.Any accepts the group separators written by WriteDoubles, so
                // "1,234.568" reads as 1234.568. Lines that fail to parse are skipped silently.
                var isDouble = double.TryParse(line, NumberStyles.Any, CultureInfo.InvariantCulture, out var value);

                if (isDouble)
                {
                    result.Add(value);
                }

            }
        }

        return result;
    }

    public void WriteDoubles(IList<double> results, string path)
    {
        if (File.Exists(path))
            File.Delete(path);

        File.Create(path).Dispose();


        // Values pass through ToString(double), so 1234.56789 is stored as "1,234.568" and the
        // extra precision is lost.
        var lines       = results.Select(p => ToString(p)).ToList();
        var content     = string.Join(System.Environment.NewLine, lines);
        File.AppendAllText(path, content);
    }

    public void WriteIntegers(IList<int> results, string path)
    {
        if (File.Exists(path))
            File.Delete(path);

        File.Create(path).Dispose();


        // Integers use invariant culture and no grouping, one value per line.
        var lines       = results.Select(value => value.ToString(CultureInfo.InvariantCulture)).ToList();
        var content     = string.Join(System.Environment.NewLine, lines);
        File.AppendAllText(path, content);
    }

    #region AboveMethodsHelpers

    /// <summary>
    /// Writes "x y z", with each coordinate formatted by ToString(double), as ReadPoint reads it.
    /// </summary>
    private string ToString(XYZ point)
    {
        return ToString(point.X) + " " + ToString(point.Y) + " " + ToString(point.Z);
    }

    private string ToString(double value)
    {
        // The pattern rounds to at most three decimals and adds invariant ',' grouping: 1234.5
        // gives "1,234.5" and 0.0004 gives "0".
        return value.ToString("###,##0.###", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Splitting on '#' gives one "x y z" piece per point. The same parser serves both triangle
    /// lines and two-point line records.
    /// </summary>
    private IList<EnvPoint> GetTriangle(string line)
        =>  line.Split('#')
            .Select(segment => segment)
            .Select(ReadPoint)
            .ToList();

    private EnvPoint ReadPoint(string line)
    {
        // The space separator leaves grouping commas inside each coordinate. double.Parse uses the
        // current culture here, and an empty piece from a doubled space throws.
        var doubles = line.Split(' ').Select(double.Parse).ToList();

        return new EnvPoint(doubles[0], doubles[1], doubles[2]);
    }

    #endregion
}
