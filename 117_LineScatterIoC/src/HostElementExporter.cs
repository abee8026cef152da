/*
 * Collects the distinct element references shown in a view by running Revit's CustomExporter over
 * it with an export context built by the injected factory. GetViewReferences passes the view's
 * document to the filter source, builds the context for the view, runs the export, then reads the
 * references the context gathered and drops duplicates.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using LineScatterIoC.Entities;
using LineScatterIoC.Entities.FindMyHostManagerNS.HostElementsCollectorNS;
using LineScatterIoC.Entities.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS;
using LineScatterIoC.Entities.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS.ExporterFactoryNS;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class HostElementExporter : IViewReferenceSource {
    private readonly ExportFilterSource CheckHostTool;
    private readonly IExporterFactory Factory;

    public HostElementExporter(ExportFilterSource CheckHostTool1, IExporterFactory Factory1) {
        CheckHostTool = CheckHostTool1;
        Factory = Factory1;
    }

    public IList<Reference> GetViewReferences(View CurrentView) {
        CheckHostTool.IsPlanOrThreeDView(CurrentView.Document);
        ExporterInstance Exporter = CreateExporter(CurrentView);
        CustomExporter Exporterview = new CustomExporter(CurrentView.Document, Exporter);
        Exporterview.Export(CurrentView);
        // The references are read only after Export returns, so the list covers the whole view.
        // Distinct uses ReferenceComparer's equality and keeps the first of each equal group in
        // export order.
        IList<Reference> GetReferences = Exporter.GetReferences().Distinct(new Entities.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS.ReferenceComparer()).ToList();
        return GetReferences;
    }

    private ExporterInstance CreateExporter(View CurrentView) {
        ExporterInstance Exporter = Factory.Get(CurrentView);
        return Exporter;
    }
}
