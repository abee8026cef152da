namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Linq;
using Autodesk.Revit.DB;
using ShapeByTopography;
using SoftscapeArea.Entities.Groups;

internal static class SketchHelpers
{
    internal static void CreateMarker(Document document)
    {
        using Transaction transaction = new Transaction(document);
        transaction.Start(AppConfig.GetSignature());
        // Creates an empty generic-model DirectShape in its own committed transaction.
        DirectShape.CreateElement(document, new ElementId(BuiltInCategory.OST_GenericModel));
        transaction.Commit();
    }

    internal static AlignFaceItem.AlignFaceType ToAlignFaceType(GroupNameLogicType nameLogic)
    {
        switch( nameLogic )
        {
            case GroupNameLogicType.FinishTop:
                return AlignFaceItem.AlignFaceType.Top;

            case GroupNameLogicType.FinishBot:
                return AlignFaceItem.AlignFaceType.Bot;

            case GroupNameLogicType.CoreTop:
                return AlignFaceItem.AlignFaceType.TopCore;

            case GroupNameLogicType.CoreBot:
                return AlignFaceItem.AlignFaceType.BotCore;

            // Any other name logic falls back to Top, the same result as FinishTop.
            default:
                return AlignFaceItem.AlignFaceType.Top;
        }
    }

    internal static ElementId FindLineStyle( Document document, ElementId styleId )
    {
        // Only the first graphics style whose category id matches is used. With no match,
        // InvalidElementId is returned rather than null.
        var linePatternElements = new FilteredElementCollector( document ).OfClass( typeof( GraphicsStyle ) ).Cast< GraphicsStyle >();
        GraphicsStyle firstLinePatternElements = linePatternElements.FirstOrDefault(e => e.GraphicsStyleCategory != null && e.GraphicsStyleCategory.Id == styleId);
        ElementId result = firstLinePatternElements == null? ElementId.InvalidElementId : firstLinePatternElements.Id;

        return result;
    }
}
