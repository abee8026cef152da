/*
 * Six sealed classes implement tool interfaces and carry only fields, with no methods. Three
 * constructors store the single injected service in a readonly field. The Revit document, face,
 * transform, solids, caches and collaborators are declared but not assigned in these declarations.
 */
using System;
using System.Collections.Generic;
using System.Windows;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal sealed class ElementCollectionTool:IReferenceProcessor {private readonly IReferenceResolver referenceResolver;private readonly ISettingsValues settingsValues;private Autodesk.Revit.DB.Document document;private System.Collections.Generic.IList<FaceSelectionBuilder> faceSelectionBuilders;private GeometryCache geometryCache;private readonly ISegmentWriter segmentWriter;}
/// <summary>
/// The constructor stores only the grouper. The document stays null until something assigns it.
/// </summary>
internal sealed class FaceSplitter:IFaceMatcher {private readonly IPathGrouper pathGrouper;private Autodesk.Revit.DB.Document document;public FaceSplitter(IPathGrouper grouper) {this.pathGrouper=grouper;}}
internal sealed class FaceSolidGeometry:IGeometryMatcher {private readonly Autodesk.Revit.DB.Document document;private readonly Autodesk.Revit.DB.Face face;private readonly Autodesk.Revit.DB.Transform transform;private readonly System.Collections.Generic.IList<Autodesk.Revit.DB.Solid> solids;private Autodesk.Revit.DB.ElementId elementId;private System.Collections.Generic.IList<CurveAnchor> curveAnchors;private readonly Autodesk.Revit.DB.GeometryObject geometryObject;private GeometryCache geometryCache;private readonly ElementResolver elementResolver;}
/// <summary>
/// The constructor keeps the sampler and nothing else.
/// </summary>
internal sealed class SlabVertexSelectors:IVertexSetter {private readonly IPointSampler pointSampler;public SlabVertexSelectors(IPointSampler sampler) {this.pointSampler=sampler;}}
internal sealed class PlainHandler:IColorResolver {public PlainHandler() {}}
/// <summary>
/// The GUID is parsed from a decoded string each time an instance is built. If the string is not in
/// a GUID format, construction throws a FormatException.
/// </summary>
internal sealed class GuidBearingServer:IElementCollector {private readonly System.Guid schemaGuid=new System.Guid(ConstantDecoder.GetString(609_444_541));}
