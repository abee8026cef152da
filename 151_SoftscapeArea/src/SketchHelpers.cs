/*
 * Small Revit helpers used while sketching. One creates an empty generic-model direct shape in its
 * own committed transaction. One maps group name logic values onto align-face types. One finds a
 * graphics style by the id of its category.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Linq;
using Autodesk.Revit.DB;
using ShapeByTopography;
using SoftscapeArea.Entities.Groups;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities; // 106's planting families and groups
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using GroupNameLogicType = DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses.GroupNameLogicType;
using PlacingMethod = DisperseElementsNew.Common.PlacingMethod;

internal static class SketchHelpers
{
    internal static void CreateMarker(Document document)
    {
        using Transaction transaction = new Transaction(document);
        // The transaction is committed at once, so the shape stays in the document as a separate
        // change. No geometry is assigned to it here.
        transaction.Start(AppConfig.GetSignature());
        DirectShape.CreateElement(document, new ElementId(BuiltInCategory.OST_GenericModel));
        transaction.Commit();
    }

    internal static AlignFaceItem.AlignFaceType ToAlignFaceType(GroupNameLogicType nameLogic)
    {
        switch( nameLogic )
        {
            case GroupNameLogicType.FinishTop:
                return AlignFaceItem.AlignFaceType.FinishFaceTop;

            case GroupNameLogicType.FinishBot:
                return AlignFaceItem.AlignFaceType.FinishFaceBottom;

            case GroupNameLogicType.CoreTop:
                return AlignFaceItem.AlignFaceType.CoreTop;

            case GroupNameLogicType.CoreBot:
                return AlignFaceItem.AlignFaceType.CoreBottom;

            // Any value without its own case falls back to FinishFaceTop, the same result
            // FinishTop gives.
            default:
                return AlignFaceItem.AlignFaceType.FinishFaceTop;
        }
    }

    internal static ElementId FindLineStyle( Document document, ElementId styleId )
    {
        var linePatternElements = new FilteredElementCollector( document ).OfClass( typeof( GraphicsStyle ) ).Cast< GraphicsStyle >();
        // Styles with a null category are skipped, and only the first match is taken. The id
        // returned belongs to the style element, not to the category passed in. When nothing
        // matches, the result is InvalidElementId, which callers must check for.
        GraphicsStyle firstLinePatternElements = linePatternElements.FirstOrDefault(e => e.GraphicsStyleCategory != null && e.GraphicsStyleCategory.Id == styleId);
        ElementId result = firstLinePatternElements == null? ElementId.InvalidElementId : firstLinePatternElements.Id;

        return result;
    }
}
