/*
 * Saves point and line lists to plain text files and reads them back. Each point is written as "X,
 * Y, Z" with at most four decimals, in invariant culture. A line is stored as its two endpoints
 * joined by "; ", one line per text row. Reading reverses this format, and a missing file gives an
 * empty list. The rounding makes the round trip lossy.
 */
#region Usings
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

using Autodesk.Revit.DB;
#endregion

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.StateSaverNS
{
    internal class StateSaver : IStateSaver
    {
        public void SavePoints(string path, IList<XYZ> points)
        {
            // Deleting and recreating the file guarantees the appends below start on an empty
            // file.
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            File.Create(path).Dispose();

            // For example, XYZ(1.23456, -2, 0.5) becomes "1.2346, -2, 0.5"; points are joined with
            // no trailing newline, so no empty last row is read back.
            List<string> textList = points.Select(XYZToString).ToList();
            string concatenatedText = string.Join(Environment.NewLine, textList);
            File.AppendAllText(path, concatenatedText);
        }

        public IList<XYZ> GetPoints(string path)
        {
            if (!File.Exists(path))
            {
                // A missing file is treated as no saved points rather than as an error.
                return new List<XYZ>();   
            }
            
            return File.ReadLines(path).Select(GetCoord).ToList();
        }

        private string XYZToString(XYZ point)
        {
            return 
                $"{DoubleToString(point.X)}, " +
                $"{DoubleToString(point.Y)}, " +
                $"{DoubleToString(point.Z)}";
        }

        private string DoubleToString(double value)
        {
            // "0.####" keeps up to four decimals and drops trailing zeros. The invariant culture
            // keeps '.' as the separator, so splitting on ", " stays unambiguous.
            return value.ToString(@"0.####", CultureInfo.InvariantCulture);
        }

        public void SaveLines(string finPath, IList<Line> lines)
        {
            if (File.Exists(finPath))
            {
                File.Delete(finPath);
            }

            File.Create(finPath).Dispose();

            foreach (Line line in lines)
            {
                // Endpoints 0 and 1 give a row such as "0, 0, 0; 1, 2, 3", and each row ends with
                // a newline.
                File.AppendAllText(finPath, string.Join("; ", Enumerable.Range(0, 2)
                    .Select(line.GetEndPoint)
                    .Select((s) => 
                        $"{DoubleToString(s.X)}, " +
                        $"{DoubleToString(s.Y)}, " +
                        $"{DoubleToString(s.Z)}"
                    ).ToList()) + Environment.NewLine);
            }
        }

        public IList<Line> GetLines(string finPath)
        {
            if (!File.Exists(finPath))
            {
                return new List<Line>();
            }

            List<Line> resPoints = new List<Line>();
            using FileStream fs = File.OpenRead(finPath);
            using StreamReader fr = new(fs, Encoding.UTF8, true, 128);
            string? str;
            while ((str = fr.ReadLine()) != null)
            {
                IList<XYZ> list = GetPointsFromLine(str);
                // Each row must hold at least two points; any beyond the second are ignored.
                Line lin = Line.CreateBound(list[0], list[1]);
                resPoints.Add(lin);
            }

            return resPoints;
        }

        private IList<XYZ> GetPointsFromLine(string line)
        {
            string[] strings = line.Split(new [] {"; "}, StringSplitOptions.RemoveEmptyEntries);
            // Square brackets are stripped, so rows written as "[x, y, z]; [x, y, z]" also parse.
            return strings.Select((s) => s.Replace("[", "").Replace("]", ""))
                .Select(GetCoord).ToList();
        }

        private XYZ GetCoord(string text)
        {
            string[] split = text.Split(new [] {", "}, StringSplitOptions.RemoveEmptyEntries);
            // At least three numbers are required; extra values are ignored.
            List<double> coords = split.Select((s) => double.Parse(s, CultureInfo.InvariantCulture)).ToList();
            return new XYZ(coords[0], coords[1], coords[2]);
        }
    }
}
