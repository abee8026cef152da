/*
 * Point converter whose only state is a UIDocument field.
 */
#region Namespaces

using Autodesk.Revit.UI;

#endregion

internal sealed class DocumentTool : IPointConverter
{
   private UIDocument _uiDocument;
}
