/*
 * Runs one numbered check inside Revit. It takes the active document, or opens a new metric
 * project, and reads line regions from GetPolygonRegions. SurfaceLoopBuilder turns those lines
 * into loops, and the check asserts that the largest loop's Area roughly equals the sum of all the
 * others. Run must come before CloseDocument, because Run sets _document and records whether the
 * document was created here. CloseDocument then closes only a document created this way, without
 * saving it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NUnit.Framework.Legacy;
using ResultingSurfaceIoC.Entities.LineNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

// ReSharper disable InconsistentNaming

internal sealed partial class ClosedLoopTest : INamed
{
    private readonly UIApplication _revitUIApplication;
    private readonly int _caseNumber;
    /// <summary>
    /// True only when OpenNewDocument produced _document, so CloseDocument never closes a document
    /// the user already had open.
    /// </summary>
    private bool _isNewDocument;
    private Document _document;

    public ClosedLoopTest(UIApplication uiApplication, int caseNumber)
    {
        _revitUIApplication = uiApplication;
        _caseNumber = caseNumber;
    }

    /// <summary>
    /// Case number 3 gives a name ending in 0.3.
    /// </summary>
    public string Name => "PolygonsToTrianglesConverterTest 0." + _caseNumber;

    public StatusMessage Run()
    {
        _document = GetCurrentOrCreateNewDocument();
        var regionsLines = GetPolygonRegions();
        var loopsLines = GetPolygonLines(regionsLines);

        // ClassicAssert.True throws when the check fails, so the success message below is returned
        // only when the areas match.
        ClassicAssert.True(HaveTheSamePerimeter(loopsLines));

        return new StatusMessage("VerticalRoadTest", ClauseResult.Succeed);
    }

    private void CreateElevationPolygonsRevitLines(IList<IRevitLine> revitLines)
    {
        var geometryHelpers = new GeometryHelpers();
        var transaction = new Transaction(_document);
        try
        {
            transaction.Start("Create Lines");
            geometryHelpers.CreateLineElements(_document, revitLines, true);
            transaction.Commit();
        }
        finally
        {
            // Runs even when Start or CreateLineElements throws; in that case Commit is skipped.
            transaction.Dispose();
        }
    }

    private void CreateElevationPolygonsRevitLines(IList<IList<IRevitLine>> regionsLines)
    {
        var geometryHelpers = new GeometryHelpers();
        var transaction = new Transaction(_document);
        try
        {
            transaction.Start("Create Lines");
            foreach (var revitLines in regionsLines)
            {
                // Each region passes false as the last argument, while the single-list overload
                // passes true.
                geometryHelpers.CreateLineElements(_document, revitLines, false);
            }

            transaction.Commit();
        }
        finally
        {
            transaction.Dispose();
        }
    }

    private bool HaveTheSamePerimeter(IList<SurfaceLoop> loopsLines)
    {
        var geometryHelpers = new GeometryHelpers();
        var perimeter =
            loopsLines.Select(loop => loop.Area).ToList();
        var maxPerimeter = perimeter.Max();
        // The largest loop is taken as the outer one. For areas 100, 60 and 40 the sum is 200,
        // which equals twice 100, so difference is 0 and the check passes. An empty list makes Max
        // throw.
        var difference = Math.Abs(perimeter.Sum() - 2 * maxPerimeter) / maxPerimeter;
        return difference < 0.01;
    }

    private double CalcLoopPerimeter(IList<IRevitLine> revitLines)
    {
        var points = revitLines.Select(line => line.GetStartPoint()).ToList();
        points.Add(points[0]);
        // Applies the shoelace formula to the lines' start points, with the first point repeated
        // to close the ring. For a unit square the terms are 0, 1, 1 and 0, so it returns 2 / 2 =
        // 1, the enclosed area. An empty list fails at points[0].
        return Math.Abs(points.Take(points.Count - 1).Select((point, i) => (point.X * (points[i + 1].Y - points[i].Y)) - (point.Y * (points[i + 1].X - points[i].X))).Sum() / 2);
    }

    public void CloseDocument()
    {
        if (_isNewDocument)
        {
            _document?.Close(false);
        }
    }

    private Document GetCurrentOrCreateNewDocument()
    {
        // ActiveUIDocument is null when no document is open, and that case leads to a new project.
        return GetCurrentOpenedDocument() ?? OpenNewDocument();
    }

    private Document OpenNewDocument()
    {
        _isNewDocument = true;
        return _revitUIApplication.Application.NewProjectDocument(UnitSystem.Metric);
    }

    private Document GetCurrentOpenedDocument()
    {
        return _revitUIApplication.ActiveUIDocument?.Document;
    }

    private IList<SurfaceLoop> GetPolygonLines(IList<IRevitLine> revitLines)
    {
        return new SurfaceLoopBuilder(_document, revitLines, false).GetRegions().SelectMany(loops => loops).ToList();
    }
}
