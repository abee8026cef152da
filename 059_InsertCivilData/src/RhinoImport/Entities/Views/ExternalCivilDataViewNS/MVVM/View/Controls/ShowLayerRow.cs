/*
 * Declares three layer-row display choices: Show, Hide, and ByObject.
 */
namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls
{
    public enum ShowLayerRow
    {
        Show,
        Hide,
        ByObject,
    }
}
