/*
 * Restricts interactive picking to curve elements, including ones inside linked models. Element
 * checks pass only in a drawing the factory allows, and then for elements matching the factory's
 * filter or for any link instance; reference checks accept a curve element directly or, for a link
 * instance, look up the element the reference points to inside the link document and accept it if
 * that is a curve element.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// <see cref="ISelectionFilter"/>
/// </summary>
internal sealed class LinkAwareSelectionFilter : ISelectionFilter
{
    private readonly Document document;
    private readonly ISelectionFilterFactory filtersManager;
    private readonly UIDocument uIDocument;
    private ElementFilter elementFilter;
 
    public LinkAwareSelectionFilter(UIDocument uIDocument, ISelectionFilterFactory filtersManager)
    {
        this.uIDocument = uIDocument;
        document = uIDocument.Document;
        this.filtersManager = filtersManager;
        // The factory's filter is requested once, at construction.
        elementFilter = filtersManager.SelectionFilter();
    }


    public bool AllowElement(Element elem)
    {
          if (!FigureAlowedDrawingType()) return false;
          return (elementFilter.PassesFilter(elem)||elem is RevitLinkInstance);
    }

    private bool FigureAlowedDrawingType()
    {
        return filtersManager.IsAllowedInDrawing(uIDocument.ActiveGraphicalView);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        Element element= document.GetElement(reference);
                                                                             
        return AllowReference(element, reference);
    }
    private bool AllowReference(Element element, Reference reference)
    {
        return element is CurveElement ||
               (element is RevitLinkInstance instance && AllowReference(instance, reference));
    }

    private bool AllowReference(RevitLinkInstance instance, Reference reference)
    {
        // A reference to the link instance itself, with no element inside the link, is rejected.
        if(reference.LinkedElementId.Equals(ElementId.InvalidElementId))return false;

        Reference instanceReference = reference.CreateReferenceInLink();
        Document linkDocument = instance.GetLinkDocument();
        // A null lookup fails both type tests in the recursive check, so the reference is
        // rejected.
        Element element=linkDocument.GetElement(reference.LinkedElementId);
            
        return AllowReference(element, instanceReference);
    }
}
