using Autodesk.Revit.DB;
using Autodesk.Revit.UI;


namespace UltimateTopographyEditTool.Entities.EditSketchNS;

/// <summary>
/// Передает кривые эскиза созданного элемента в предпросмотр,
/// возвращает документ к сохраненной отметке отмены с сохранением вида
/// и перезапускает приложение
/// </summary>
internal partial class EditSketchReturnEvent : IExternalEventHandler {
   /// <summary>
   /// The name is used by Revit to identify this external event handler.
   /// </summary>
   public string GetName() {
      return nameof(EditSketchReturnEvent);
   }
}
