/*
 * Opens a start project file chosen by the running Revit version, then filters triangles against
 * it. Run must come first: it stores the UI application and opens the document, leaving it null
 * when the file is missing. ProcessTriangles tries the filters in Priority order, and Reset closes
 * the document without saving.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.ResourceFactoryNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Services.Common;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class StartProjectSession : ITriangleProcessor
{
    private readonly IResourceFactory _resourceFactory;
    private UIApplication _uiApplication;
    private Document _startDocument;
    public StartProjectSession(IResourceFactory resourceFactory)
    {
        _resourceFactory = resourceFactory;
    }

    private void SetUIApplication(UIApplication uiApplication)
    {
        _uiApplication = uiApplication;
    }
    private Document GetProject()
    {
        // The path depends on the Revit version number. If no file exists there, the document
        // stays null and filters later receive a null document.
        var revitProjectPath = _resourceFactory.GetPathForResultingStartProject(_uiApplication.Application.VersionNumber);
        if (!File.Exists(revitProjectPath))
        {
            return null;
        }

        var document = _uiApplication.Application.OpenDocumentFile(revitProjectPath);
        return document;
    }
    public void Run(UIApplication uiApplication)
    {
        SetUIApplication(uiApplication);
        _startDocument = GetProject();
    }
    public IList<ITriangle> ProcessTriangles(IList<ITriangle> triangles, ElementId elementId)
    {
        if (!triangles.Any())
        {
            return new List<ITriangle>();
        }
        // Priorities are tried in enum declaration order, and the first non-empty result wins. A
        // priority with no filter ends the search with an empty list, even if later priorities
        // have filters.
        foreach (var priority in Enum.GetValues(typeof(Priority)).Cast<Priority>().ToList())
        {
            var triangleFilter = GetTriangleFilter(priority);
            if (triangleFilter == null)
            {
                return new List<ITriangle>();
            }
            var tryTriangles = triangleFilter.Filter(_startDocument, triangles, elementId);
            if (tryTriangles.Any())
            {
                return tryTriangles;
            }
        }

        return new List<ITriangle>();
    }

    private static ITriangleFilter GetTriangleFilter(Priority priority) => DependencyContainer.GetTriangleFilter(priority);

    public void Reset()
    {
        CloseProject();
    }

    private void CloseProject()
    {
        if (_startDocument == null)
        {
            return;
        }
        // Passing false closes the document without saving. Clearing the field afterwards makes
        // repeated Reset calls do nothing.
        _startDocument.Close(false);
        _startDocument = null;
    }
}
