/*
 * Creates elevation text notes where a crossline crosses isogypsum curves, turns each note to face
 * uphill along the line, and records the crossline with its notes. Two entry points, one from a
 * reference plane and one from two points in a view, build a bound Line and pass a view direction
 * of -Z to the shared overload. That overload drops underlying intersections and walks the rest in
 * order. It keeps those whose curve passes an extensible-storage filter, then saves a new
 * crossline record or updates an existing one.
 */
using System;
using System.Collections.Generic;
using ML2.Entities.CrossLine;
using ML2.Utils.Extensions;
using System.Linq;
using ML2.Common;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Line = Autodesk.Revit.DB.Line;

namespace ML2.Entities.IsogypsumNotes;

/// <summary>
/// RevitIsogypsumElevationTextNote builder that use current Revit model for building objects
/// </summary>
public class RevitIsogypsumsCrosslineTextNotesBuilder : IIsogypsumsCrosslineTextNotesBuilder
{
    private readonly ICrossLineIntersectionCollector _crossLineIntersectionCollector;
    private readonly IIsogypsumElevationNotesGenerator _elevationNotesGenerator;
    private readonly IProjectCrossLineStorage _projectCrossLineStorage;

    public RevitIsogypsumsCrosslineTextNotesBuilder(ICrossLineIntersectionCollector crossLineIntersectionCollector,
        IIsogypsumElevationNotesGenerator elevationNotesGenerator, IProjectCrossLineStorage projectCrossLineStorage)
    {
        _crossLineIntersectionCollector = crossLineIntersectionCollector;
        _elevationNotesGenerator = elevationNotesGenerator;
        _projectCrossLineStorage = projectCrossLineStorage;
    }

    public void CreateIsogypsumCrosslineTextNotes(ReferencePlane crossline)
    {
        // The line runs from the bubble end to the free end; this direction is the tangent later
        // used to orient notes.
        var crossLine = Line.CreateBound(crossline.BubbleEnd, crossline.FreeEnd);

        var intersections  = _crossLineIntersectionCollector.FindIsogypsums(crossline)
            .ToList();

        // This path filters against the active graphical view here, and the shared overload
        // filters again against ActiveView.
        var activeUiDocument = new UIDocument(crossline.Document);
        var filteredIntersections = SubMethods.RemoveUnderLyingIntersections(intersections,
            activeUiDocument.ActiveGraphicalView);

        var viewDirection = XYZ.BasisZ.Negate();

        CreateIsogypsumCrosslineTextNotes(crossline.Document.ActiveView, crossLine, filteredIntersections, viewDirection);
    }

    public void CreateIsogypsumCrosslineTextNotes(View view, XYZ startPoint, XYZ endPoint)
    {
        var intersectionPoints = _crossLineIntersectionCollector.FindIsogypsums(view, startPoint, endPoint);
        var crossLine = Line.CreateBound(startPoint, endPoint);

        var viewDirection = XYZ.BasisZ.Negate();

        CreateIsogypsumCrosslineTextNotes(view, crossLine, intersectionPoints, viewDirection);
    }


    /// <summary>
    /// With isNewStorageNeeded true a new crossline record is saved; with false the data of an
    /// existing crossline is replaced instead.
    /// </summary>
    public void CreateIsogypsumCrosslineTextNotes(View view, Line crossLine,
        IReadOnlyCollection<CrossLineIntersection> iniIntersections, XYZ viewDirection, bool isNewStorageNeeded = true)
    {
        var filteredIntersections = SubMethods.RemoveUnderLyingIntersections(iniIntersections.ToList(), view);

        var elevationNotes = new List<ElementId>();

        // A linked list lets each note see the elevations of its neighbouring intersections when
        // choosing its orientation.
        var listIntersections = new LinkedList<CrossLineIntersection>(filteredIntersections);
        var currentIntersectionNode = listIntersections.First;

        var filter = new ExtensibleStorageFilter(new Guid(AppResources.et()));

        var px = new List<CrossLineIntersection>();
        while (currentIntersectionNode != null)
        {
            // The note is created before the filter test, so an intersection whose curve fails the
            // filter still gets a note in the view, but that note is neither listed nor saved.
            var createedTextNote = CreateIsogypsumElevationNote(view, currentIntersectionNode, 
                crossLine);

            // Если пересечение не подходит по фильтру (например, не соответствует фильтру хранилища высотных отметок),
            // то скипаем его
            if (!filter.PassesFilter(currentIntersectionNode.Value.Isogypsum)) {
                currentIntersectionNode = currentIntersectionNode.Next;
                continue;
            }
            elevationNotes.Add(createedTextNote.Id);

            px.Add(currentIntersectionNode.Value);

            currentIntersectionNode = currentIntersectionNode.Next;
        }

        // When no curve passed the filter, nothing is saved or updated.
        if (elevationNotes.IsEmpty()) return;

        if (isNewStorageNeeded)
        {
            // px grows together with elevationNotes, so it is never empty at this point. The
            // storage still receives the curves of all filtered intersections, including those
            // that failed the filter.
            if (px.Any())
            {
                _projectCrossLineStorage.Save(view, crossLine, elevationNotes, filteredIntersections.Select(s => s.Isogypsum),
                    viewDirection);
            }
        }
        else
        {
            _projectCrossLineStorage.SetNewDataForExistingCrossLine(view, crossLine, elevationNotes,
                filteredIntersections.Select(s => s.Isogypsum));
        }
    }

    /// <summary>
    /// Orients a new note by comparing its intersection with its next neighbour, or with the
    /// previous one for the last node. If the neighbour ahead is at the same or a higher elevation,
    /// uphill is along the line; otherwise it is against it. The note is turned half a turn when
    /// its up direction points away from uphill. For example, elevations 10 then 12 make the first
    /// note face along the line. A lone intersection is never rotated.
    /// </summary>
    private TextNote CreateIsogypsumElevationNote(View view, LinkedListNode<CrossLineIntersection> currentIntersectionNode, 
        Curve crossLine)
    {
        var currentIntersection = currentIntersectionNode.Value;

        var createdTextNote = _elevationNotesGenerator
                .CreateIsogypsumElevationNote(currentIntersection.Isogypsum, currentIntersection.Point,
                    view);

        var revitTextNote = new RevitTextNote(createdTextNote);

        // BasisX of the derivatives is the tangent at the intersection parameter, normalized to a
        // unit direction.
        var textNoteDirection = crossLine.ComputeDerivatives(currentIntersection.Parameter, false).BasisX.Normalize();

        if (currentIntersectionNode.Next != null)
        {
            var checkDirection = DoubleExtensions.IsAlmostEqualToOrMoreThan(currentIntersectionNode.Next.Value.Elevation, currentIntersection.Elevation) ? textNoteDirection : -textNoteDirection;
            if (Math.Sign(revitTextNote.UpDirection.DotProduct(checkDirection)) == -1)
            {
                revitTextNote.Rotate();
            }
        }
        else if (currentIntersectionNode.Previous != null)
        {
            var checkDirection = DoubleExtensions.IsAlmostEqualToOrLessThan(currentIntersectionNode.Previous.Value.Elevation, currentIntersection.Elevation) ? textNoteDirection : -textNoteDirection;
            if (Math.Sign(revitTextNote.UpDirection.DotProduct(checkDirection)) == -1)
            {
                revitTextNote.Rotate();
            }
        }

        return createdTextNote;
    }
}
