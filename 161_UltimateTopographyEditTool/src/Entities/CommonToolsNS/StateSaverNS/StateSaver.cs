/*
 * Saves and reloads XYZ points and bound lines as plain text files with one record per line.
 * Coordinates are written and parsed in the invariant culture, so a file reads back the same under
 * any regional settings. A point is written as X;Y;Z, and a line as its two end points joined by
 * :&:. Both load methods return an empty list when the file does not exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.StateSaverNS;

internal class StateSaver : IStateSaver
{
    public void SavePoints(string path, IList<XYZ> points)
    {
        // Deleting and recreating the file makes each save replace earlier content, and an empty
        // list leaves an empty file.
        if(File.Exists(path)) File.Delete(path);
        File.Create(path).Dispose();

        var strList = points.Select(XYZToString).ToList();
        var str = string.Join(System.Environment.NewLine, strList);
        File.AppendAllText(path, str);
    }

    public IList<XYZ> GetPoints(string path) => !File.Exists(path) 
        ? new List<XYZ>() 
        : File.ReadLines(path).Select(GetCoord).ToList();

    private string XYZToString(XYZ point)
    {
        // For example, the point (1.5, -2, 0.25) becomes the text 1.5;-2;0.25.
        return $"{DoubleToString(point.X)};{DoubleToString(point.Y)};{DoubleToString(point.Z)}";
    }

    private string DoubleToString(double value) => value.ToString(CultureInfo.InvariantCulture);

    public void SaveLines(string finPath, IList<Line> lines)
    {
        if(File.Exists(finPath)) File.Delete(finPath);
        File.Create(finPath).Dispose();
        
        foreach (var line in lines)
        {
            // End point indices 0 and 1 give the start and end, so a line from (0,0,0) to (1,2,3)
            // is written as 0;0;0:&:1;2;3.
            var strList = Enumerable.Range(0, 2).Select(line.GetEndPoint)
                .Select(s => $"{DoubleToString(s.X)};{DoubleToString(s.Y)};{DoubleToString(s.Z)}").ToList();
            var str = string.Join(":&:", strList);
            File.AppendAllText(finPath, str + System.Environment.NewLine);
        }
    }

    public IList<Line> GetLines(string finPath)
    {
        if (!File.Exists(finPath)) return new List<Line>();

        var res = new List<Line>();
        using var fs = File.OpenRead(finPath);
        using var sr = new StreamReader(fs, System.Text.Encoding.UTF8, true, 1024);
        string temp;
        while ((temp = sr.ReadLine()) is not null)
        {
            var points = GetPointsFromLine(temp);
            // Line.CreateBound throws when the two loaded end points are too close together, so
            // one such record stops the whole load.
            var cur = Line.CreateBound(points[0], points[1]);
            res.Add(cur);
        }

        return res;
    }
    
    private IList<XYZ> GetPointsFromLine(string line) => line
        .Split(new string[] { ":&:" }, StringSplitOptions.RemoveEmptyEntries)
        .Select(s => s.Replace("::", ":")).Select(GetCoord).ToList();

    private XYZ GetCoord(string text)
    {
        // Empty parts are dropped, so a trailing semicolon is tolerated, but fewer than three
        // numbers makes the indexing below throw.
        var list = text
            .Split([';'], StringSplitOptions.RemoveEmptyEntries)
            .Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToList();
        return new XYZ(list[0], list[1], list[2]);
    }
}
