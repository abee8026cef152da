/*
 * Exports a single Revit view to a DXF file in a folder whose path comes from the version label,
 * and returns the written file's full path. The DXF options are built once, on the first export,
 * and kept in a field, so every later export from the same instance uses the same settings. The
 * folder is created on demand before each export.
 */
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class DxfExporter : IViewNameResolver
{
    private readonly IVersionLabel versionLabel;
    /// <summary>
    /// Null until the first export; GetOptions builds it then and reuses it afterwards.
    /// </summary>
    private DXFExportOptions exportOptions;

    public DxfExporter(IVersionLabel versionLabel)
    {
        this.versionLabel = versionLabel;
    }

    public string ResolveViewName(View view, string fileName)
    {
        Document document = view.Document;
        DXFExportOptions options = GetOptions();
        string folder = GetExportFolder();
        // Document.Export reports failure as false, and the caller then gets an empty string
        // instead of a path, so callers must test for empty before opening the file.
        if (!document.Export(folder, fileName, new List<ElementId> { view.Id }, options))
        {
            return string.Empty;
        }
        return Path.Combine(folder, fileName);
    }

    private string GetExportFolder()
    {
        // The label string is used directly as the folder path; Directory.CreateDirectory also
        // creates any missing parent folders.
        string folder = versionLabel.GetLabel();
        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }
        return folder;
    }

    private DXFExportOptions GetOptions()
    {
        return exportOptions ?? (exportOptions = CreateOptions());
    }

    private DXFExportOptions CreateOptions()
    {
        DXFExportOptions options = new DXFExportOptions();
        options.Colors = ExportColorMode.TrueColorPerView;
        options.ExportingAreas = false;
        options.FileVersion = ACADVersion.R2018;
        options.SharedCoords = false;
        options.TargetUnit = ExportUnit.Foot;
        options.HideReferencePlane = true;
        options.HideScopeBox = true;
        options.PreserveCoincidentLines = true;
        options.HideUnreferenceViewTags = true;
        options.LineScaling = LineScaling.PaperSpace;
        options.PropOverrides = PropOverrideMode.ByEntity;
        options.TextTreatment = TextTreatment.Exact;
        options.UseHatchBackgroundColor = false;
        options.ExportOfSolids = Autodesk.Revit.DB.SolidGeometry.Polymesh;
        options.ACAPreference = ACAObjectPreference.Object;
        options.MarkNonplotLayers = false;
        return options;
    }
}
