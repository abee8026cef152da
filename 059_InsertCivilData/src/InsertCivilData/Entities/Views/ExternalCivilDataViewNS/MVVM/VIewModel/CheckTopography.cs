/*
 * Declares whether topography can be created, with Unknown as the first value.
 */
namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    public enum CheckTopography
    {
        Unknown,
        CanCreateTopography,
        CanNotCreateTopography
    }
}
