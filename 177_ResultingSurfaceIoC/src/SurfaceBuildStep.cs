/*
 * Runs one numbered surface-building step in a Revit document and checks its result against
 * triangles already stored there as groups. Run uses the active document. When no document is
 * active, it opens a file named from the step index and remembers that it did so. Inside one
 * transaction it reads the lines returned by hds, records the expected triangles from the groups,
 * passes the lines to fej, and commits. It then compares the two triangle sets and throws on any
 * mismatch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class SurfaceBuildStep : INamed
{
    private readonly UIApplication _uiApplication;
    private readonly int _index;
    private Document _doc;
    /// <summary>
    /// True only when this step opened the document itself, so CloseDocument leaves documents taken
    /// from the active UI open.
    /// </summary>
    private bool _isOpenedByStep;

    public SurfaceBuildStep(UIApplication uiApplication, int index)
    {
        _uiApplication = uiApplication;
        _index = index;
    }

    public string Name
    {
        get
        {
            // The display name is a resource string followed by the step index.
            return ResourceStrings.bct(81277914) + _index.ToString();
        }
    }

    StatusMessage INamed.Execute() => Run();

    public StatusMessage Run()
    {
        _doc = GetDocument(_uiApplication);
        using (var transaction = new Transaction(_doc))
        {
            transaction.Start(ResourceStrings.bct(81270182));
            var lines = hds();
            // An empty line set throws before any triangles are collected or built. The exception
            // leaves the using block with the transaction still uncommitted.
            if (!lines.Any())
            {
                throw new Exception(ResourceStrings.bct(81277498));
            }
            // Expected triangles are read before fej runs, so they reflect the document as it
            // stood before that call.
            var expectedTriangles = CollectGroupTriangles();
            var createdTriangles = fej(lines);
            transaction.Commit();
            // The comparison runs after Commit, so a mismatch throws with the changes already
            // committed.
            if (!AreSameTriangles(expectedTriangles, createdTriangles))
            {
                throw new Exception(ResourceStrings.bct(81277469));
            }
            return StatusMessage.CreateSucceeded();
        }
    }

    /// <summary>
    /// Throws, rather than returning false, when the counts differ. Each match is removed from
    /// createdTriangles, which changes the caller's list, so duplicates need equal duplicates. For
    /// example, expected [A, A] against created [A, B] matches the first A, finds no second A and
    /// returns false.
    /// </summary>
    private bool AreSameTriangles(IList<ITriangle> expectedTriangles, IList<ITriangle> createdTriangles)
    {
        if (expectedTriangles.Count != createdTriangles.Count)
        {
            throw new Exception(ResourceStrings.bct(81277536));
        }
        foreach (var expected in expectedTriangles)
        {
            var match = createdTriangles.FirstOrDefault(candidate => candidate.Equals(expected));
            if (match == null)
            {
                return false;
            }
            createdTriangles.Remove(match);
        }
        return true;
    }

    private IList<ITriangle> CollectGroupTriangles()
    {
        return new FilteredElementCollector(_doc)
            .OfClass(typeof(Group))
            .Where(element => element is Group)
            .Cast<Group>()
            .Select(CreateTriangle)
            .ToList();
    }

    /// <summary>
    /// Each group becomes one triangle built from the start points of its member Line curves, in
    /// member order. Members that are not curve elements, or whose curve is not a straight line,
    /// are dropped.
    /// </summary>
    private ITriangle CreateTriangle(Group group)
    {
        return new SurfaceTriangle(group.GetMemberIds()
            .Select(id => _doc.GetElement(id))
            .Where(element => element is CurveElement)
            .Cast<CurveElement>()
            .Select(curveElement => curveElement.GeometryCurve)
            .Where(curve => curve is Line)
            .Cast<Line>()
            .Select(line => line.GetEndPoint(0))
            .Select(point => new EnvPoint(point.X, point.Y, point.Z))
            .ToList());
    }

    /// <summary>
    /// Uses end points instead of start points. For three lines chained head to tail, A→B, B→C,
    /// C→A, both give the corners A, B and C.
    /// </summary>
    private ITriangle CreateTriangle(IGrouping<int, CurveElement> curveElements)
    {
        return new SurfaceTriangle(curveElements.ToList()
            .Select(curveElement => curveElement.GeometryCurve)
            .Where(curve => curve is Line)
            .Cast<Line>()
            .Select(line => line.GetEndPoint(1))
            .Select(point => new EnvPoint(point.X, point.Y, point.Z))
            .ToList());
    }

    private Document GetDocument(UIApplication uiApplication)
    {
        // Prefers the active UI document and opens a file only when no document is active.
        return GetActiveDocument(uiApplication) ?? OpenStepDocument(uiApplication);
    }

    private Document OpenStepDocument(UIApplication uiApplication)
    {
        _isOpenedByStep = true;
        // The flag is set before the open call, so it is already true if OpenDocumentFile throws.
        var path = Path.Combine(ResourceStrings.bct(81267090), ResourceStrings.bct(81270182) + _index.ToString() + ResourceStrings.bct(81265507));
        return uiApplication.Application.OpenDocumentFile(path);
    }

    private Document GetActiveDocument(UIApplication uiApplication)
    {
        return uiApplication.ActiveUIDocument?.Document;
    }

    public void CloseDocument()
    {
        if (_isOpenedByStep)
        {
            // Close(false) closes the document without saving changes.
            _doc?.Close(false);
        }
    }
}
