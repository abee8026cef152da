/*
 * Writes calculation geometry to plain text files and reads it back: triangles, sets of lines, a
 * controlling triangle with its intersection lines, profiling wall lines and points, and lists of
 * numbers. Writers recreate or empty their target file and then append one record per line.
 * Readers open the file, parse each line into EnvPoint values and rebuild PointTriangle, EnvLine
 * or factory-made lines. Triangles take three "X Y Z" lines and lines take two. Profiling records
 * put points on one line, joined by '#', in PointToString's fixed format, which PointsFromString
 * and PointFromString take apart again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using Autodesk.Revit.DB;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json;

namespace ResultingSurfaceIoC; // the surface tool's own global classes, with 177's: other parts hold global classes of the same names

/// <summary>
/// This class serializes and deserializes calculation data to and from text files
/// </summary>
internal sealed class TriangleAndLineFileIO : FileIoBase
{
    public void SerializeTriangles(string path, IList<ITriangle> triangles)
    {
        // Deleting and recreating the file makes the appends below start from an empty file
        // instead of adding to an old one.
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        // File.Create returns an open FileStream, so it is disposed at once to release the handle
        // before File.AppendAllText reopens the file.
        File.Create(path).Dispose();
        // Each triangle becomes three consecutive lines, one per corner in index order 0, 1, 2.
        // Invariant culture keeps '.' as the decimal separator, which matches the invariant parse
        // in DeSerializeTrianglesToList.
        foreach (ITriangle triangle in triangles)
        {
            File.AppendAllText(path, triangle.Points[0].X.ToString(CultureInfo.InvariantCulture) + " " + triangle.Points[0].Y.ToString(CultureInfo.InvariantCulture) + " " + triangle.Points[0].Z.ToString(CultureInfo.InvariantCulture) + Environment.NewLine);
            File.AppendAllText(path, triangle.Points[1].X.ToString(CultureInfo.InvariantCulture) + " " + triangle.Points[1].Y.ToString(CultureInfo.InvariantCulture) + " " + triangle.Points[1].Z.ToString(CultureInfo.InvariantCulture) + Environment.NewLine);
            File.AppendAllText(path, triangle.Points[2].X.ToString(CultureInfo.InvariantCulture) + " " + triangle.Points[2].Y.ToString(CultureInfo.InvariantCulture) + " " + triangle.Points[2].Z.ToString(CultureInfo.InvariantCulture) + Environment.NewLine);
        }
    }

    public IList<ITriangle> DeSerializeTrianglesToList(string path)
    {
        IList<ITriangle> triangles = new List<ITriangle>();
        using (var fileStream = System.IO.File.OpenRead(path))
        using (var streamReader = new StreamReader(fileStream, Encoding.UTF8, true, 128))
        {
            int iter = 0;
            List<EnvPoint> points = new List<EnvPoint>();
            string line;
            while ((line = streamReader.ReadLine()) != null)
            {
                // Splitting on spaces and dropping empty entries tolerates repeated spaces. A line
                // with fewer than three numbers makes the indexing below throw.
                var point = line.Split(' ').Where(c => !string.IsNullOrEmpty(c)).Select(c => double.Parse(c, CultureInfo.InvariantCulture)).ToList();
                points.Add(new EnvPoint(point[0], point[1], point[2]) );
                iter++;

                // Points build up until three lines have been read. For example, seven lines give
                // two triangles, and the seventh point is left unused when the loop ends with iter
                // at 1.
                if (iter != 3)
                {
                    continue;
                }

                triangles.Add(new PointTriangle(points));
                iter = 0;
                // A fresh list is started so that the next triangle's points are not added to the
                // list already passed to the previous PointTriangle.
                points = new List<EnvPoint>();
            }
        }

        return triangles;
    }

    public void SerializeLines(string path, IList<List<IRevitLine>> lines)
    {
        // Here the file is recreated only if it already exists. Otherwise the first
        // File.AppendAllText creates it, so both cases start empty.
        if (File.Exists(path))
        {
            File.Delete(path);
            File.Create(path).Dispose();
        }

        foreach (var set in lines)
        {
            foreach (var line in set)
            {
                // String.Format uses the current culture, unlike the invariant writers above.
                // DeSerializeLines also parses with the current culture. Each line is written as
                // two "X Y Z" lines: endpoint 0, then endpoint 1.
                File.AppendAllText(path,String.Format("{0} {1} {2}" + Environment.NewLine,line.GetEndPoint(0).X, line.GetEndPoint(0).Y, line.GetEndPoint(0).Z));
                File.AppendAllText(path, String.Format("{0} {1} {2}" + Environment.NewLine, line.GetEndPoint(1).X, line.GetEndPoint(1).Y, line.GetEndPoint(1).Z));
            }

            // Appending an empty string writes no characters, so consecutive sets follow each
            // other directly in the file.
            File.AppendAllText(path,string.Empty);
        }
    }

    public IList<List<IRevitLine>> DeSerializeLines()
    {
        // The path parameter is absent here; the file is located next to the executing assembly,
        // and a null directory yields an empty result.
        string currentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        if (currentDirectory == null)
        {
            return new List<List<IRevitLine>>();
        }

        string outslialFilePath = Path.Combine(currentDirectory, TestingRepositoryPaths.CommonOutslialLinesPath);

        int iter = 0;
        List<IRevitLine> result = new List<IRevitLine>();
        List<EnvPoint> points = new List<EnvPoint>();
        using (var fileStream = System.IO.File.OpenRead(outslialFilePath))
        using (var streamReader = new StreamReader(fileStream, Encoding.UTF8, true, 128))
        {
            string line;
            while ((line = streamReader.ReadLine()) != null)
            {                    
                // double.Parse without a culture argument uses the current culture, like the
                // String.Format calls in SerializeLines.
                var point = line.Split(' ').Where(c => !string.IsNullOrEmpty(c)).Select(double.Parse).ToList();
                points.Add(new EnvPoint(point[0], point[1], point[2]));
                iter++;

                // Every two lines form one line segment, built through the LineFactory instance;
                // an odd final line is left unused.
                if (iter != 2)
                {
                    continue;
                }

                result.Add(LineFactory.GetInstance().CreateLine(points[0], points[1]));
                iter = 0;
                points = new List<EnvPoint>();
            }
        }
        
        // All segments are returned as one set, whatever set grouping they were written with.
        return new List<List<IRevitLine>> {result};
    }

    public void SerializeProfilingWallLine(string path, ITriangle controllingTriangle)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        File.Create(path).Dispose();

        // First line holds the triangle's points, each written as "X Y Z" by PointToString and
        // separated by '#', as DeserializeProfilingWallLine expects.
        File.AppendAllText(path, string.Join("#", controllingTriangle.Points.Select(point => PointToString(point.ToXYZ())).ToList()) + Environment.NewLine);
        // Each intersection line is written on its own line as endpoint 0 and endpoint 1 joined by
        // '#'; Enumerable.Range(0, 2) produces those two indices for GetEndPoint.
        foreach (var line in controllingTriangle.IntersectionLines)
        {
            File.AppendAllText(path, string.Join("#", Enumerable.Range(0, 2).Select(line.GetEndPoint).Select(point => PointToString(point.ToXYZ())).ToList()) + Environment.NewLine);
        }
    }

    /// <summary>
    /// Returns the controlling triangle with its intersection lines
    /// </summary>
    public ITriangle DeserializeProfilingWallLine(string path)
    {
        // A missing file gives null rather than an exception, so callers must check the result.
        if (!File.Exists(path))
        {
            return null;
        }

        ITriangle controllingTriangle;
        using (var fileStream = File.OpenRead(path))
        using (var streamReader = new StreamReader(fileStream, Encoding.UTF8, true, 128))
        {
            // The first line must hold the triangle's '#'-separated points, as written by
            // SerializeProfilingWallLine.
            string line = streamReader.ReadLine();
            controllingTriangle = new PointTriangle(PointsFromString(line));
            List<IRevitLine> intersectionLines = new List<IRevitLine>();
            while ((line = streamReader.ReadLine()) != null)
            {
                List<EnvPoint> points = PointsFromString(line);
                // Only the first two points on each remaining line are used, as the endpoints of
                // one intersection line.
                intersectionLines.Add(new EnvLine(points[0], points[1]));
            }

            // The list is assigned after the whole file is read, so a file holding only the
            // triangle line gives an empty IntersectionLines.
            controllingTriangle.IntersectionLines = intersectionLines;
        }

        return controllingTriangle;
    }

    public void SerializeProfilingWallLines(string path, IList<IRevitLine> profilingWallLines)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        File.Create(path).Dispose();
        foreach (var line in profilingWallLines)
        {
            File.AppendAllText(path, string.Join("#", Enumerable.Range(0, 2).Select(line.GetEndPoint).Select(point => PointToString(point.ToXYZ())).ToList()) + Environment.NewLine);
        }
    }

    /// <summary>
    /// Returns list of lines that represents one profiling wall boundary
    /// </summary>
    /// <param name="entryIndex"></param>
    public IList<IRevitLine> DeserializeProfilingWallLines(int entryIndex)
    {
        // entryIndex is substituted into the path pattern with string.Format, and the resulting
        // file name is combined with TestingRepositoryPaths.TestingPicketName.
        string fileName = string.Format(TestingRepositoryPaths.CommonProfilingWallLinesPath, entryIndex);
        string path = Path.Combine(TestingRepositoryPaths.TestingPicketName, fileName);

        return DeserializeProfilingWallLines(path);
    }

    public IList<IRevitLine> DeserializeProfilingWallLines(string path)
    {
        // A missing file gives an empty list, so callers can iterate the result without a null
        // check.
        if (!File.Exists(path))
        {
            return new List<IRevitLine>();
        }

        List<IRevitLine> result = new List<IRevitLine>();
        using (var fileStream = File.OpenRead(path))
        using (var streamReader = new StreamReader(fileStream, Encoding.UTF8, true, 128))
        {
            string line;
            List<EnvPoint> points;
            while ((line = streamReader.ReadLine()) != null)
            {
                points = PointsFromString(line);
                var currentLine = new EnvLine(points[0], points[1]);
                result.Add(currentLine);
            }
        }

        return result;
    }

    public void SerializeProfilingWallLines(string path, IList<Autodesk.Revit.DB.XYZ> profilingWallLinesPoints)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        File.Create(path).Dispose();
        // Each point takes its own line with no '#'. string.Join adds no newline after the last
        // point. DeserializeProfilingWallLinesINeed reads this layout.
        var pointsList = profilingWallLinesPoints.Select(PointToString).ToList();
        var profilingWallLines = string.Join(Environment.NewLine, pointsList);
        File.AppendAllText(path, profilingWallLines);
    }

    public IList<EnvPoint> DeserializeProfilingWallLinesINeed(string path)
    {
        if (!File.Exists(path))
        {
            return new List<EnvPoint>();
        }

        List<EnvPoint> pointsList = new List<EnvPoint>();

        using (var fileStream = File.OpenRead(path))
        using (var streamReader = new StreamReader(fileStream, Encoding.UTF8, true, 128))
        {
            string pointString;
            while ((pointString = streamReader.ReadLine()) != null)
            {
                // Each line is parsed as one "X Y Z" point, in the layout written by the XYZ
                // overload of SerializeProfilingWallLines.
                var point = PointFromString(pointString);
                if (point != null)
                    pointsList.Add(point);
            }
        }

        return pointsList;
    }

    public IList<double> DeserializeTopos(string path)
    {
        if (!File.Exists(path))
        {
            return new List<double>();
        }

        List<double> pointsList = new List<double>();

        using (var fileStream = File.OpenRead(path))
        using (var streamReader = new StreamReader(fileStream, Encoding.UTF8, true, 128))
        {
            string line;
            while ((line = streamReader.ReadLine()) != null)
            {
                // Lines that do not parse as a number, such as blank lines, are skipped instead of
                // stopping the read.
                if (double.TryParse(line, NumberStyles.Any, CultureInfo.InvariantCulture, out var point))
                {
                    pointsList.Add(point);
                }
            }
        }

        return pointsList;
    }

    public void SerializeTopos(IList<double> toposPoints, string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        File.Create(path).Dispose();
        // Values are written one per line in invariant culture, the format DeserializeTopos parses
        // back.
        var points = toposPoints.Select(x => x.ToString(CultureInfo.InvariantCulture)).ToList();
        var toposString = string.Join(Environment.NewLine, points);
        File.AppendAllText(path, toposString);
    }

    public void SerializeListOfOneValue(IList<int> listOfInts, string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        File.Create(path).Dispose();
        // The layout matches SerializeTopos, one invariant-culture value per line with no trailing
        // newline.
        var points = listOfInts.Select(x => x.ToString(CultureInfo.InvariantCulture)).ToList();
        var toposString = string.Join(Environment.NewLine, points);
        File.AppendAllText(path, toposString);
    }

    private string PointToString(Autodesk.Revit.DB.XYZ point)
    {
        return PointToString(point.X) + " " + PointToString(point.Y) + " " + PointToString(point.Z);
    }

    private string PointToString(double number)
    {
        // The fixed 22-decimal format writes 1.5 as "1.5000000000000000000000", with '.' from the
        // invariant culture.
        return number.ToString("0.0000000000000000000000", CultureInfo.InvariantCulture);
    }

    private List<EnvPoint> PointsFromString(string line)
    {
        // Trimming each '#'-separated part lets a line such as "1 2 3 # 4 5 6" parse into two
        // points.
        return line.Split('#').Select(part => part.Trim()).Select(PointFromString).ToList();
    }

    private EnvPoint PointFromString(string line)
    {
        // Splitting on single spaces without dropping empty entries expects exactly the
        // single-space layout PointToString writes. Only the first three values are used.
        var point = line.Split(' ').Select(double.Parse).ToList();
        return new EnvPoint(point[0], point[1], point[2]);
    }
}
