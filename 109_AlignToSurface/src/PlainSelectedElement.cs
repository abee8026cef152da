/*
 * Wraps one user-picked Reference and marks its element in each view listed in the options. It
 * keeps the element's previous overrides for each view so that Unhighlite can put them back. It
 * reports no connected elements.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using AlignToSurface.Entities.SelectedElement;
using AlignToSurface.Tools;
using System.Linq;
/// <summary>
/// Highlite stores the old overrides under each view's id before changing them, so a view may only
/// be highlighted once between calls. Unhighlite expects the same non-empty view list. The fill
/// pattern is set only when the solid fill id is valid, the colour is always set, and
/// semi-transparent options give 50 percent surface transparency.
/// </summary>
internal sealed class PlainSelectedElement : ISelectedElement {private ElementId elementId;private Dictionary<ElementId,OverrideGraphicSettings>savedOverrides;private readonly Reference reference;public PlainSelectedElement(Reference userPickedReference){reference=userPickedReference;elementId=userPickedReference.ElementId;savedOverrides=new Dictionary<ElementId,OverrideGraphicSettings>();}public Reference Reference{get{return reference;}}public void Highlite(HighliteOptions options){foreach(View view in options.ViewList){savedOverrides.Add(view.Id,view.GetElementOverrides(elementId));var overrides=view.GetElementOverrides(elementId);if(!options.SolidFillPaternId.Equals(ElementId.InvalidElementId)){overrides.SetSurfaceForegroundPatternId(options.SolidFillPaternId);}overrides.SetSurfaceForegroundPatternColor(options.Color);if(!options.SolidFillPaternId.Equals(ElementId.InvalidElementId)){overrides.SetCutForegroundPatternId(options.SolidFillPaternId);}overrides.SetCutForegroundPatternColor(options.Color);if(options.IsSemiTransparent){overrides.SetSurfaceTransparency(50);}view.SetElementOverrides(elementId,overrides);MaterialManager.PaintFaces(view.Document.GetElement(elementId));}}public void Unhighlite(HighliteOptions options){foreach(View view in options.ViewList){view.SetElementOverrides(elementId,savedOverrides[view.Id]);}MaterialManager.UnpaintFaces(options.ViewList.First().Document.GetElement(elementId));}public IList<Reference>GetConnectedElementReferences(){return new List<Reference>();}}
