/*
 * Declares four ways to import materials, one of which is not importing them.
 */
namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{

    public enum ImportMaterialAs
    {
        By_Category,
        By_Rhino_Display_Color,
        By_Manually,
        Not_Import,
    }
}
