/*
 * Appends LandXML alignment entries for a list of surface references. ExportAlignments first runs
 * Init, which stores the document and derives two transforms from the measurement settings. It
 * then asks CreateAlignment for each reference and adds only non-null results to the LandXML's
 * Alignments collection. In Shared mode the coordinate transform is the inverse of the active
 * project location's total transform, and in ProjectInternal mode it is identity. The unit
 * transform scales only for IMPERIAL. A reference that points at a RevitLinkInstance is resolved
 * to the element inside the linked document.
 */
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;
using Converters;
using ExportLandXmlIoC.Entities.LandXmlExporterNS;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using System;
using System.Collections.Generic;
using CoordinateSystemType = Converters.ProjectScope;

internal sealed class AlignmentExporter : SurfaceExporter
{
    private readonly IRevitVersionDetector _revitVersionDetector;
    /// <summary>
    /// These three fields are set only by Init, so they hold the values from the most recent
    /// ExportAlignments call.
    /// </summary>
    private Document _document;
    private Transform _totalTransform;
    private Transform _unitsTransform;

    public AlignmentExporter(IRevitVersionDetector argRevitVersionDetector)
    {
        _revitVersionDetector = argRevitVersionDetector;
    }

    public void ExportAlignments(Document argDocument, LandXML argLandXm, IList<SurfaceReference> argExcavatedRevitAlignments, MeasurementSettings argExportOptions)
    {
        // Init must run before the loop because it replaces the per-export document and
        // transforms. A settings value outside the handled enum members throws
        // ArgumentOutOfRangeException here, before any alignment is added.
        Init(argDocument, argExportOptions);

        foreach (SurfaceReference excavatedRevitAlignment in argExcavatedRevitAlignments)
        {
            AlignmentXML alignmentXml = CreateAlignment(argDocument, excavatedRevitAlignment);

            // A null result skips the reference silently, so Alignments can receive fewer entries
            // than the input list holds.
            if (alignmentXml != null)
                argLandXm.Alignments.Add(alignmentXml);
        }
    }

    private void Init(Document argDocument, MeasurementSettings argExportOptions)
    {
        // _document has to be assigned first, because GetExportProjectTotalTransform reads
        // _document.ActiveProjectLocation.
        _document = argDocument;
        _totalTransform = GetExportProjectTotalTransform(argExportOptions);
        _unitsTransform = GetExportUnitsTransform(argExportOptions);
    }

    private Transform GetExportUnitsTransform(MeasurementSettings argExportOptions)
    {
        Transform ret = Transform.Identity;
        switch (argExportOptions.SelectedSystemOfMeasurement)
        {
            case DisplayUnit.IMPERIAL:
                // ScaleBasisAndOrigin multiplies the basis vectors and origin by 0.3048, so a
                // point at (10, 0, 0) maps to (3.048, 0, 0). METRIC leaves coordinates unchanged.
                return ret.ScaleBasisAndOrigin(0.3048);

            case DisplayUnit.METRIC:
                return ret;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private Transform GetExportProjectTotalTransform(MeasurementSettings argExportOptions)
    {
        switch (argExportOptions.CoordinateType)
        {
            case CoordinateSystemType.Shared:
                // The result depends on which project location is active in the document when the
                // export runs.
                return _document.ActiveProjectLocation.GetTotalTransform().Inverse;

            case CoordinateSystemType.ProjectInternal:
                return Transform.Identity;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private AlignmentXML CreateAlignment(Document argDocument, SurfaceReference argExcavatedRevitAlignment)
    {
        RootJson alignmentRootJson = ConstructAlignmentJsonObject(argDocument, argExcavatedRevitAlignment);
        if (alignmentRootJson == null)
            return null;

        AlignmentXML alignmentXml = new AlignmentXML(alignmentRootJson);
        return alignmentXml;
    }

    private RootJson ConstructAlignmentJsonObject(Document argDocument, SurfaceReference argExcavatedRevitAlignment)
    {
        Element elementForAlignmentParameters = GetElementForAlignmentParameters(argDocument, argExcavatedRevitAlignment);
        return null;
    }

    private bool IsDesignOptionSupported()
    {
        return _revitVersionDetector.IsRevit2021OrLater();
    }

    private Transform GetSelectedAlignmentDesignOptionTransformTransform(RootJson argRootJson, Element argExcavatedRevitAlignment)
    {
        return argRootJson.GetGeneralTransform()
            ?? argExcavatedRevitAlignment.Document.ActiveProjectLocation.GetTotalTransform();
    }

    private Element GetElementForAlignmentParameters(Document argDocument, SurfaceReference argExcavatedRevitAlignment)
    {
        // In a reference into a link, the host document yields the RevitLinkInstance itself, and
        // the linked element is then looked up in the link document by LinkedElementId. Other
        // elements, including a null from GetElement, are returned as they are.
        Element element = argDocument.GetElement(argExcavatedRevitAlignment.GetReference());
        if (!(element is RevitLinkInstance revitLinkInstance))
            return element;

        return revitLinkInstance.GetLinkDocument().GetElement(argExcavatedRevitAlignment.GetReference().LinkedElementId);
    }

    private Transform GetElementChildToHostTransform(Document argDocument, SurfaceReference argExcavatedRevitAlignment)
    {
        if (!(argDocument.GetElement(argExcavatedRevitAlignment.GetReference()) is RevitLinkInstance revitLinkInstance))
            return Transform.Identity;

        return revitLinkInstance.GetTotalTransform();
    }
}
