/*
 * Runs one numbered triangulation test. It loads a surface from a file in a test folder, runs an
 * accurate constrained triangulation on it and reports the final Delaunay tolerance. It throws
 * when the file yields no surface or the triangulation yields no triangles. GetProjectDoc prefers
 * the active document and creates a new metric project only when there is none. ReleaseDocument
 * closes only a project it created.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Services.Common;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class DelaunayTestCase : INamed
{
    private Document projectDoc_ = null;
    private readonly int index_;
    /// <summary>
    /// Set only when this class creates the project itself, so a document the user has open is
    /// never closed.
    /// </summary>
    private bool neededDocToClose_ = false;
    private readonly UIApplication application_;
    private string testsLocationPath_ = ResourceStrings.GetString(81270577);

    public DelaunayTestCase(UIApplication application, int index)
    {
        this.index_ = index;
        this.application_ = application;
    }

    public string Name =>
        string.Format(ResourceStrings.GetString(81267354), ResourceStrings.GetString(81277653), index_);


    private Document GetProjectDoc(UIApplication application)
    {
        // Falls back to a new project when there is no active UI document.
        return SomeDocCreator(application) ?? NewProjDocCreator(application);
    }

    private Document NewProjDocCreator(UIApplication application)
    {
        neededDocToClose_ = true;
        return application.Application.NewProjectDocument(UnitSystem.Metric);
    }

    private Document SomeDocCreator(UIApplication application)
    {
        return application.ActiveUIDocument?.Document;
    }

    public void ReleaseDocument()
    {
        if (neededDocToClose_)
        {
            // Passing false closes the created project without saving it.
            projectDoc_?.Close(false);
        }
    }

    StatusMessage INamed.Execute() => GenerateFinSurface();

    private StatusMessage GenerateFinSurface()
    {
        SurfaceFileStore triProd = new SurfaceFileStore();
        var surfaceBuildingTri = triProd.CreateFinalSurfaceEntity(Path.Combine(testsLocationPath_,
                string.Format(ResourceStrings.GetString(81280319), index_)));

        if (surfaceBuildingTri == null)
        {
            throw new Exception(ResourceStrings.GetString(81280260));
        }

        // The document is assigned to the surface before the triangulation runs.
        surfaceBuildingTri.Document = projectDoc_;

        var triangles = surfaceBuildingTri.RunConstrainedTriangulation(TriangulationMode.Accurate);

        if (!triangles.Any())
        {
            throw new Exception(ResourceStrings.GetString(81280365));
        }

        // The tolerances match when they differ by less than 1e-10. Example: base 0.01 and final
        // 0.01 give Foundation. A final of 0.02 means the tolerance changed, which gives
        // FoundationWithEv.
        return new StatusMessage(string.Format(ResourceStrings.GetString(81267411), surfaceBuildingTri.GetFinDelaunayTolerance()),
            Math.Abs(surfaceBuildingTri.GetFinDelaunayTolerance() - surfaceBuildingTri.GetBaseDelaunayTolerance()) < 1e-10 ?
                ClauseResult.Foundation : ClauseResult.FoundationWithEv);
    }

    private void SaveResult(Document projectDoc, ITriangle surfaceBuildingTri, IList<ITriangle> triangles)
    {
    }
}
