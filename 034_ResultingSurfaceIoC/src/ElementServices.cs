/*
 * Declares the element-level contracts of the surface tool: per-Document settings storage, id
 * validation, lock checks, filtering, deletion, highlighting and view creation. Most members take
 * a Revit Document or UIApplication, so a caller must hold one before using them.
 * ITopoElementFactory turns an ITriangle list plus a TypeLevelResult into one Element.
 * IElementResolver hands back an ISelectionModeSetter, which links element lookup to the
 * SelectionMode switch.
 */
namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

internal interface ISurfaceSettingsAccessor
{
	void SaveSettings(Document doc, ElementSettings settings);
	ElementSettings LoadSettings(Document doc);
}
internal interface IDocumentCommand
{
	void Execute(Document doc);
}
internal interface IElementIdValidator
{
	/// <summary>
	/// Returns a single bool for the whole id list rather than one result per id.
	/// </summary>
	bool IsValid(Document doc, IList<ElementId> ids);
	void Reset();
}
internal interface ITopoElementFactory
{
	Element CreateTopoElement(Document doc, TypeLevelResult typeLevel, IList<ITriangle> triangles);
}
internal interface IElementResolver
{
	/// <summary>
	/// Resolution yields a selection-mode setter, not the element, so a caller can go straight on
	/// to SetSelectionMode with Selection or ExistingSurface.
	/// </summary>
	ISelectionModeSetter ResolveElement(Document doc, ElementId id);
}
internal interface IFaceSelector
{
	void SelectFaces(UIApplication app);
	void SelectFaces(int index);
	bool HasSelection();
	void SelectFaces(ElementId id);
}
internal interface ILockedElementChecker
{
	bool HasLockedElements(Document doc, IList<ElementId> ids);
	void Reset();
}
internal interface IElementQuery
{
	IList<Element> GetElements(ExcavationOptions options, TypeLevelResult typeLevel);
}
internal interface IElementDeleter
{
	void DeleteElements(Document doc, IList<ElementId> ids);
}
internal interface IHighlightController
{
	void Highlight(UIApplication app);
	/// <summary>
	/// HighlightMode picks Unhighlight, HighlightNew, Invert or AddToHighlighted for the given ids.
	/// </summary>
	void Highlight(IList<ElementId> ids, HighlightMode mode);
	void Highlight(ElementId id);
}
internal interface ISelectionModeSetter
{
	void SetSelectionMode(SelectionMode mode);
}
internal interface IViewFactory
{
	View CreateView(Document doc, double elevation);
}
internal interface IElementFilterService
{
	bool IsFiltered(UIApplication app, IList<ElementId> ids);
	IList<ElementId> FilterElements(Document doc, IList<ElementId> ids);
	void SetRange(int min, int max);
}
internal interface IIdSelectionApplier
{
	void ApplySelection(UIApplication app);
	void ApplySelection(IList<ElementId> ids);
}
