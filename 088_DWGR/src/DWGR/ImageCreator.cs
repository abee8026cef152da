/*
 * Builds a Revit detail view around a bounding box, hides everything in it except one element and,
 * optionally, whole categories, then exports the view as a PNG to the temp folder under a random
 * name. Create does all of this inside one transaction. It calls CreateIsometricView, HideElement
 * and ExportImage in that order, then commits. It returns the path of the exported file, or an
 * empty string if no view could be made. Progress lines are appended to a log file through
 * clDxfParser.AddLineToFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace DWGR;

public class ImageCreator
{
    public ImageCreator()
    {
    }

    public static string Create(Document doc, BoundingBoxXYZ boundingBox, ElementId elementId, List<Category> categoriesToHide)
    {
        using (var transaction = new Transaction(doc, "Create View"))
        {
            transaction.Start();

            // Log file under the user's roaming application data folder; each later step of Create
            // appends a line to it.
            var tempLogFilePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), @"Autodesk\Revit\Addins\2022\Converter\Logs\DBXLog.txt");
            clDxfParser.AddLineToFile(tempLogFilePath, "Start creating image in phts.");

            var v = CreateIsometricView(doc, boundingBox);
            if (v is null)
                return string.Empty;
            
            clDxfParser.AddLineToFile(tempLogFilePath, "Creating ");

            // hide everything but the element itself
            HideElement(doc, v, elementId);
            
            // hide additional categories
            if (categoriesToHide is not null)
                foreach (var category in categoriesToHide)
                    v.SetCategoryHidden(category.Id, true);

            // generate a random image name
            var imageName = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
            // Path.GetRandomFileName gives a name such as "abcd1234.xyz", so imageName is
            // "abcd1234". That stem is later used to find the exported file.
            var tempDir = System.IO.Path.GetTempPath();
            var fullImageName = Path.Combine(tempDir, imageName);

            clDxfParser.AddLineToFile(tempLogFilePath, $"Create image with name  {fullImageName}");
            // export the image
            ExportImage(doc, v, fullImageName);
            // Committing keeps the new detail view and its hidden elements in the document.
            transaction.Commit();

            // get the image path
            var filePaths = Directory.GetFiles(tempDir);
            // The exporter may not write exactly fullImageName plus an extension, so the temp
            // folder is searched for the first file whose name starts with the random stem.
            foreach (var filePath in filePaths)
            {
                var fileName = Path.GetFileName(filePath);

                if (fileName.StartsWith(imageName))
                {
                    clDxfParser.AddLineToFile(tempLogFilePath, $"Created image path is {filePath}");
                    return filePath;
                }
            }

            // Fallback when no matching file is found: assumes the PNG extension that ExportImage
            // requests.
            return fullImageName + ".png";
        }
    }


    /// <summary>
    /// Tries a detail view from the box as given, using the first Detail view family type. If Revit
    /// rejects the box with an ArgumentException, it retries once with the plan footprint widened
    /// to a square. Returns null if the retry also fails.
    /// </summary>
    private static ViewSection? CreateIsometricView(Document doc, BoundingBoxXYZ boundingBox)
    {
        ViewSection view;
        Transform t;
        try
        {
            view = ViewSection.CreateDetail(doc
                , new FilteredElementCollector(doc)
                      .OfClass(typeof(ViewFamilyType))
                      .OfType<ViewFamilyType>()
                      .FirstOrDefault(x => x.ViewFamily == ViewFamily.Detail).Id, boundingBox);
        }
        catch (Autodesk.Revit.Exceptions.ArgumentException e)
        {
            var min = boundingBox.Min;
            var max = boundingBox.Max;

            // Squares the footprint around its centre. For example, Min (0,0,0) and Max (10,4,3)
            // give midpoint (5,2,1.5), dMax 10 and r 5, so newMin is (0,-3,0) and newMax is
            // (10,7,3).
            var midPt = (min + max)/2;
            var dX = max.X - min.X;
            var dY = max.Y - min.Y;
            double dMax = Math.Max(dX, dY);
            var r = dMax/2;

            // The Z range is kept from the original box; only X and Y are widened.
            var newMin = new XYZ(midPt.X - r, midPt.Y - r, min.Z);
            var newMax = new XYZ(midPt.X + r, midPt.Y + r, max.Z);

            XYZ viewDirection = new XYZ(0, 0, -1); // top

            // create a new transform
            t = boundingBox.Transform;
            t.Origin = boundingBox.Transform.Origin;
            t.BasisZ = viewDirection;

            // create a new bounding box
            var bb = new BoundingBoxXYZ
                     {
                         Min = newMin
                       , Max = newMax
                     };

            try
            {
                view = ViewSection.CreateDetail(doc
                    , new FilteredElementCollector(doc)
                          .OfClass(typeof(ViewFamilyType))
                          .OfType<ViewFamilyType>()
                          .FirstOrDefault(x => x.ViewFamily == ViewFamily.Detail).Id, bb);
            }
            catch (Exception ee)
            {
                // Any failure on the retry yields null, which Create turns into an empty string.
                return null;
            }
        }
        
        return view;
    }


    /// <summary>
    /// Collects every non-type element in the view except elementId, keeps those the view allows to
    /// be hidden, and hides them. The document is then regenerated so the view reflects the change
    /// before export.
    /// </summary>
    private static void HideElement(Document doc, View view, ElementId elementId)
    {
        var elementsToHide = new FilteredElementCollector(doc, view.Id).WhereElementIsNotElementType().WherePasses(new ExclusionFilter(new List<ElementId> { elementId })).ToElements().Where(x => x.CanBeHidden(view)).Select(x => x.Id).ToList();

        view.HideElements(elementsToHide);
        doc.Regenerate();
    }


    private static void ExportImage(Document doc, View view, string filePath)
    {
        // Exports only this one view, fitted horizontally to 1024 pixels at 300 DPI as a PNG. The
        // extension is stripped from FilePath so the exporter adds its own.
        var imageOptions = new ImageExportOptions
                           {
                               ZoomType = ZoomFitType.FitToPage, 
                               PixelSize = 1024, 
                               FilePath = Path.ChangeExtension(filePath, null),
                               FitDirection = FitDirectionType.Horizontal,
                               ImageResolution = ImageResolution.DPI_300,
                               ExportRange = ExportRange.SetOfViews,
                               HLRandWFViewsFileType = ImageFileType.PNG
                           };
        imageOptions.SetViewsAndSheets(new List<ElementId> { view.Id });
        doc.ExportImage(imageOptions);
    }
}
