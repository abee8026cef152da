using Autodesk.Revit.DB;

/// <summary>
/// Класс для сохранения вида и его настройек
/// </summary>
namespace DorleLin.Common
{
    /// <summary>
    /// Pairs a view with the graphic overrides stored for it.
    /// </summary>
    public class ViewOverride
    {
        public View View;
        public OverrideGraphicSettings OverrideGraphicSettings;
    }
}
