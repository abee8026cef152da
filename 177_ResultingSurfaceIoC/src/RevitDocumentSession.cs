/*
 * Finds a Revit document to work on and checks that every toposurface in it is flat. Execute takes
 * the active document, or opens this year's resource file when no document is active, and stores
 * it in doc. It collects toposurfaces only after that, because the collector reads the field.
 * Failed checks throw with a message rather than returning a failed status. openedBefore records
 * that the session opened the file itself, so CloseOwnedDocument closes only that document and
 * leaves a user's active document open.
 */
using Autodesk.Revit.Attributes;
using ResultingSurfaceIoC.Utils;
using System;
using System.Linq;
using static ResultingSurfaceIoC.Utils.Constants;
using Autodesk.Revit.UI;
using Environment = System.Environment;
using Autodesk.Revit.DB;
using static ResultingSurfaceIoC.Utils.Constants.Folder;
using ResultingSurfaceIoC.Entities.TriangleCreators;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class RevitDocumentSession : INamed
{
    private readonly int year;
    private readonly string version;
    private bool openedBefore;
    private readonly UIApplication uiApplication;
    private Document doc;

    public RevitDocumentSession(UIApplication application, int revitYear, string s)
    {
        year = revitYear;
        version = s;
        openedBefore = false;
        uiApplication = application;

    }
    /// <summary>
    /// For example, year 2024 and version "1.0" give "Deploy2024 1.0NoUIAddin".
    /// </summary>
    public string Name => "Deploy" + year.ToString() + " " + version + "NoUIAddin";
        
    private void CheckSurfaces(System.Collections.Generic.IList<Autodesk.Revit.DB.Architecture.TopographySurface> surfaces)
    {
        if (!surfaces.Any())
            throw new Exception(MyExceptions.NoTopographyInModel);

        foreach (var surface in surfaces)
        {
            if (surface == null)
                throw new Exception(MyExceptions.NoFirstTopographySelected);

            CheckIsFlat(surface);
        }
    }
    private void CheckIsFlat(Autodesk.Revit.DB.Architecture.TopographySurface surface)
    {
        var points = surface.GetBoundaryPoints();
        // Sorting puts the lowest Z first and the highest last, so one comparison covers the whole
        // range; an empty point list makes First() throw.
        var zs = points.Select(p => p.Z).OrderBy(z => z).ToList();

        // The tolerance is 0.001 in Revit's internal units (feet): Z values 10.0 and 10.0005 pass,
        // while 10.0 and 10.01 throw.
        if (System.Math.Abs(zs.First() - zs.Last()) < 0.001)
            return;

        throw new Exception("DEPRECATED Revit plugin: Surface not at same level");
    }



    private double MinZ(System.Collections.Generic.IList<Autodesk.Revit.DB.Element> toposInModelWithZInFeet)
    {
        // get_BoundingBox(null) asks for the model-space box; Min throws on an empty list.
        var min = toposInModelWithZInFeet.Select(t => t.get_BoundingBox(null)).Min(z => z.Min.Z);
        return min;
    }

    private System.Collections.Generic.IList<Autodesk.Revit.DB.Element> GetTopographiesInModel()
    {
        var coll = new Autodesk.Revit.DB.FilteredElementCollector(doc).WhereElementIsNotElementType();
        // Keeps instances whose host category parameter displays as "Toposurface"; elements
        // without that parameter drop out through the null-conditional checks.
        var topos = coll.Where(e => e.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.HOST_CATEGORY_PARAM)?.AsValueString()?.Equals("Toposurface") == true).ToList();
        return topos;
    }

    private Document GetOpenedDocument(UIApplication app)
    {
        return GetOpenedDoc(app) ?? OpenDummyDoc(app);
    }

    private Document OpenDummyDoc(UIApplication app)
    {
        openedBefore = true;
        var path = System.IO.Path.Combine(FolderWithResourcesFiles, "DONOTSAVE" + year.ToString() + ".rvt");
        return app.Application.OpenDocumentFile(path);
    }

    private Document GetOpenedDoc(UIApplication app)
    {
        return app.ActiveUIDocument?.Document;
    }




    /// <summary>Takes the active document (or opens this year's resource file) and checks that its toposurfaces are flat.</summary>
    public StatusMessage Execute()
    {
        doc = GetOpenedDocument(uiApplication);
        CheckSurfaces(GetTopographiesInModel().OfType<Autodesk.Revit.DB.Architecture.TopographySurface>().ToList());
        return StatusMessage.CreateSucceeded();
    }

    public void CloseOwnedDocument()
    {
        if (openedBefore)
        {
            // Closes without saving. Before Execute runs, the flag is false, so nothing is closed.
            doc.Close(false);
        }
    }




}
