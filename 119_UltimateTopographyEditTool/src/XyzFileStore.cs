/*
 * Writes and reads text files of points and line segments in invariant culture. A point is X/Y/Z
 * with 20 decimals, one per line, and a segment is its two end points joined by '#', one per line.
 * Each write deletes and recreates the file, and each read of a missing file returns an empty
 * list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class XyzFileStore : IFileWriter
{
    public XyzFileStore() : base() { }

    public void WriteLines(string txtFilePath, IList<XYZ> points)
    {
        if (File.Exists(txtFilePath)) File.Delete(txtFilePath);
        File.Create(txtFilePath).Dispose();

        // Points are joined by newlines with none after the last one, unlike the segment writer,
        // which ends every line with one.
        var serializedPoints = points.Select(Serialize).ToList();
        var stringToWrite = string.Join(Environment.NewLine, serializedPoints);
        File.AppendAllText(txtFilePath, stringToWrite);
    }

    public IList<XYZ> Import(string txtFilePath)
    {
        if (!File.Exists(txtFilePath)) return new List<XYZ>();
        return File.ReadLines(txtFilePath).Select(DeserializePoint).ToList();
    }

    private string Serialize(XYZ point)
    {
        return FormatDouble(point.X) + "/" + FormatDouble(point.Y) + "/" + FormatDouble(point.Z);
    }

    private string FormatDouble(double d)
    {
        // Invariant culture keeps '.' as the separator; for example, 1.5 becomes
        // 1.50000000000000000000.
        return d.ToString("F20", CultureInfo.InvariantCulture);
    }

    #region file export/import
    public void WriteLines(string txtFilePath, IList<Autodesk.Revit.DB.Line> lines)
    {
        if (File.Exists(txtFilePath)) File.Delete(txtFilePath);
        File.Create(txtFilePath).Dispose();

        foreach (var line in lines)
        {
            // Example: a line from (0,0,0) to (1,2,3) is written as its end points 0 and 1 joined
            // by '#'. The file is reopened for every append.
            File.AppendAllText(txtFilePath, string.Join("#", Enumerable.Range(0, 2).Select(line.GetEndPoint).Select(SerializeEndPoint).ToList()) + Environment.NewLine);
        }
    }

    public IList<Autodesk.Revit.DB.Line> Import2(string txtFilePath)
    {
        if (!File.Exists(txtFilePath)) return new List<Autodesk.Revit.DB.Line>();

        var lines = new List<Autodesk.Revit.DB.Line>();

        using (var fs = File.OpenRead(txtFilePath))
        using (StreamReader streamReader = new StreamReader(fs, Encoding.UTF8, true, 128))
        {
            string currentLine;

            while ((currentLine = streamReader.ReadLine()) != null)
            {
                var lineAsPoints = DeserializeLine(currentLine);
                // Each text line must hold two end points; Revit's CreateBound throws if they are
                // too close together.
                var line = Autodesk.Revit.DB.Line.CreateBound(lineAsPoints[0], lineAsPoints[1]);
                lines.Add(line);
            }
        }

        return lines;
    }

    private IList<XYZ> DeserializeLine(string line)
    {
        return line.Split('#').Select(p => p.Trim()).Select(DeserializePoint).ToList();
    }

    private XYZ DeserializePoint(string line)
    {
        // Splits on both '/' and ' ', so spaces also separate values. An empty piece, such as one
        // from a blank line, makes double.Parse throw, and only the first three values are used.
        var points = line.Split('/', ' ').Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToList();
        return new XYZ(points[0], points[1], points[2]);
    }

    private string SerializeEndPoint(XYZ point)
    {
        return FormatDouble(point.X) + "/" + FormatDouble(point.Y) + "/" + FormatDouble(point.Z);
    }
    #endregion
}
