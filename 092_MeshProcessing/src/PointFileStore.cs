/*
 * Saves and loads points and lines as plain text files. Each point is written as "X;Y;Z" with two
 * decimals in the invariant culture. Point files hold one point per text line. Line files hold
 * each line's two endpoints joined by '#'. Saving replaces any existing file, and reading a
 * missing file returns an empty list. Because of the rounding, values read back can differ from
 * those saved.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

internal sealed class PointFileStore : GeometryStoreBase
{
    public void SaveToFile(string fileName, IList<XYZ> points)
    {
        if (File.Exists(fileName))
        {
            File.Delete(fileName);
        }

        // Creates an empty file, so one exists even when the list is empty; the handle is disposed
        // so the following append can open the file.
        File.Create(fileName).Dispose();
        List<string> pointStrings = points.Select(ConvertPointString).ToList();
        // Points are joined with newlines between them, so the file has no trailing newline.
        string pointsString = string.Join(System.Environment.NewLine, pointStrings);
        File.AppendAllText(fileName, pointsString);
    }

    public IList<XYZ> ReadFromFile(string fileName)
    {
        return !File.Exists(fileName)
            ? new List<XYZ>()
            : File.ReadLines(fileName).Select(StringToPoint).ToList();
    }

    private string ConvertPointString(XYZ point)
    {
        return ConvertXYZString(point.X) + ";" + ConvertXYZString(point.Y) + ";" + ConvertXYZString(point.Z);
    }

    private string ConvertXYZString(double value)
    {
        // Rounds to two decimals with at least one integer digit, e.g. 1.236 becomes "1.24" and 5
        // becomes "5.00".
        return value.ToString("#0.00", CultureInfo.InvariantCulture);
    }

    public void SaveToFile(string fileName, IList<Line> lines)
    {
        if (File.Exists(fileName))
        {
            File.Delete(fileName);
        }

        File.Create(fileName).Dispose();
        foreach (Line line in lines)
        {
            // Writes endpoints 0 and 1 joined by '#' plus a newline, e.g.
            // "0.00;0.00;0.00#1.00;2.00;0.00".
            File.AppendAllText(fileName,
                string.Join("#", Enumerable.Range(0, 2).Select(line.GetEndPoint)
                    .Select(ConvertLineString1)
                    .ToList())
                + System.Environment.NewLine);
        }
    }

    public IList<Line> ReadLinesFromFile(string fileName)
    {
        if (!File.Exists(fileName))
        {
            return new List<Line>();
        }

        List<Line> lines = new();
        using (var fileStream = File.OpenRead(fileName))
        using (var streamReader = new StreamReader(fileStream, System.Text.Encoding.UTF8, true, 128))
        {
            while (streamReader.ReadLine() is { } line)
            {
                IList<XYZ> points = StringToPoints(line);
                // Builds the line from the first two parsed points only.
                Line lineFromPtoints = Line.CreateBound(points[0], points[1]);
                lines.Add(lineFromPtoints);
            }
        }

        return lines;
    }

    private IList<XYZ> StringToPoints(string pointsString)
    {
        return pointsString.Split(new[] {'#'})
            .Select(static x => x.Trim())
            .Select(StringToPoint)
            .ToList();
    }

    private XYZ StringToPoint(string pointString)
    {
        // Values are split on semicolons and parsed with the invariant culture.
        List<double> values = pointString.Split(';')
            .Select(v => Convert.ToDouble(v, CultureInfo.InvariantCulture))
            .ToList();

        // Uses only the first three values; a string with fewer parts throws.
        return new XYZ(values[0], values[1], values[2]);
    }

    private string ConvertLineString1(XYZ point)
    {
        return ConvertXYZString(point.X) + ";" + ConvertXYZString(point.Y) + ";"
               + ConvertXYZString(point.Z);
    }
}
