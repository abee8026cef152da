/*
 * Element creator tied to a document, with the Generic Models category as its default.
 */
#region Namespaces

using Autodesk.Revit.DB;

#endregion

internal sealed class DirectShapeBuilder : IElementCreator
{
   private Document _document;
   private ElementId _categoryId = new(BuiltInCategory.OST_GenericModel);
}
