/*
 * Revit external command that reads a text file of points, one per line as three space-separated
 * numbers, and stores them as Point geometry on a new generic-model DirectShape in one
 * transaction. If reading or parsing fails, the command returns Failed with the exception message.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

[Transaction(TransactionMode.Manual)]
internal sealed partial class SplitLineImporter : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        var document = commandData.Application.ActiveUIDocument.Document;
        IList<XYZ> points;
        try
        {
            // ReadPoints runs its whole pipeline through ToList, so file and parse errors all
            // surface here and end the command before any transaction starts.
            points = ReadPoints();
        }
        catch (Exception ex)
        {
            message = ex.Message;
            return Result.Failed;
        }

        // The points become one shape, as the point tool shows its points (a generic-model direct shape).
        using (var tr = new Transaction(document, nameof(SplitLineImporter)))
        {
            tr.Start();
            // Point.Create is cached as a delegate on first use; the Cast is needed because
            // SetShape takes GeometryObject items.
            DirectShape.CreateElement(document, new ElementId(BuiltInCategory.OST_GenericModel))
                .SetShape(points.Select(PointConverter.ToPoint ?? (PointConverter.ToPoint = Point.Create)).Cast<GeometryObject>().ToList());
            tr.Commit();
        }

        return Result.Succeeded;
    }

    private IList<XYZ> ReadPoints()
    {
        // Blank lines, such as one left after a final newline, parse to null and the Where drops
        // them.
        return File.ReadAllText(StringResolver.Lookup2(-1193628844))
            .Split(new[] { '\n' })
            .Select(ParsePoint)
            .Where(ParserDelegates.NonEmptyPredicate ?? (ParserDelegates.NonEmptyPredicate = ParserDelegates.Instance.IsNotNull))
            .ToList();
    }

    private XYZ ParsePoint(string line)
    {
        if (string.IsNullOrWhiteSpace(line))
            return null;

        // Commas become dots, so "1,5 2 3" reads as 1.5, 2, 3; values must be split by single
        // spaces, since an empty token makes double.Parse throw.
        var values = line.Replace(',', '.')
            .Split(new[] { ' ' })
            .Select(ParserDelegates.ParseNumber ?? (ParserDelegates.ParseNumber = ParserDelegates.Instance.ParseValue))
            .ToList();
        // Only the first three values are used; fewer make the list indexer throw
        // ArgumentOutOfRangeException.
        return new XYZ(values[0], values[1], values[2]);
    }

    [Serializable]
    private sealed partial class ParserDelegates
    {
        public static Func<XYZ, bool> NonEmptyPredicate;
        public static Func<string, double> ParseNumber;
        public static readonly ParserDelegates Instance = new ParserDelegates();

        public bool IsNotNull(XYZ point) => point != null;

        // Invariant culture: the commas are dots by now.
        public double ParseValue(string value) => double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    private static class PointConverter
    {
        public static Func<XYZ, Point> ToPoint;
    }
}
