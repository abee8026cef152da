/*
 * Internal contracts for the add-in's services, which cover localization, selection filters,
 * document and face processing, LandXML writing, per-document state, startup and shape updates.
 * ExternalApplication reaches IStartupTask through the dependency container.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using ExportLandXmlIoC.Entities.MultilangManagerNS;

using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;

internal interface ILabelProvider {
	string GetLabel();

	void SetLabel( string label );
}

/// <summary>
/// Returns the LandXML alignment curve for a JSON curve; SpiralXML, built from a JSONSpiral, is one
/// AlignmentCurveXML type.
/// </summary>
internal interface ICurveConverter {
	ExportLandXmlIoC.Entities.LandXmlExporterNS.AlignmentCurveXML ConvertCurve( JSONCurve curve );
}

/// <summary>
/// SelectionWindow implements this explicitly by closing itself.
/// </summary>
internal interface IWindowCloser {
	void CloseWindow();
}

internal interface IDocumentProcessor {
	void Process( Document document, MeasurementOptions options, IList<ElementReference> references );
}

internal interface ISelectionFilterProvider {
	ISelectionFilter CreateFilter();
}

internal interface ILocalizer {
	string GetText( MultiLangKey key );
}

internal interface ILifecycleHandler {
	void Begin();

	void End();

	void Reset();
}

internal interface ILandXmlWriter {
	/// <summary>
	/// Takes the LandXML root object together with the document, the chosen references and the
	/// measurement options.
	/// </summary>
	void WriteLandXml( Document document, ExportLandXmlIoC.Entities.LandXmlExporterNS.LandXML landXml, IList<ElementReference> references, MeasurementOptions options );
}

internal interface IApplicationGate {
	void Initialize( UIApplication application );

	bool IsReady();
}

internal interface IStateStore {
	/// <summary>
	/// The selection type is stored and read per Document, which is passed in to both methods.
	/// </summary>
	void SetSelectionType( Document document, SelectionTypeHolder selectionType );

	SelectionTypeHolder GetSelectionType( Document document );
}

internal interface IStartupHandler {
	void RunStartup( UIApplication application );
}

internal interface IElementFinder {
	ElementId FindElement( Document document, IList<GeometryObject> geometryObjects );
}

internal interface IFloorFaceResolver {
	FaceGeometry Resolve( Reference reference );

	FaceGeometry Resolve( Reference reference, FloorFace floorFace );

	void Resolve( Document document );

	IList<FaceGeometry> Resolve();
}

internal interface IAppInitializer {
	void Setup( UIApplication application );
}

internal interface IStartupTask {
	/// <summary>
	/// ExternalApplication.OnStartup calls the parameterless Start, since it passes no
	/// UIApplication.
	/// </summary>
	void Start( UIApplication application );

	void Start();
}

internal interface IGeometryBuilder {
	FaceGeometry Build( Document document, ElementReference reference );
}

internal interface IShapeUpdater {
	/// <summary>
	/// Overloads cover a whole application, a single element id or a DirectShape instance.
	/// </summary>
	void Update( UIApplication application );

	void Update( ElementId elementId );

	void Update( DirectShape directShape );
}

internal interface IRefreshable {
	void Refresh();
}
