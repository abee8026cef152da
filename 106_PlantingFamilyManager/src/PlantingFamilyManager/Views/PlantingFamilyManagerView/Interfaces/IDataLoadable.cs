namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.Interfaces
{
    /// <summary>
    /// A tab that loads its data when it is first selected.
    /// </summary>
    public interface IDataLoadable
    {
        bool IsDataLoaded { get; }

        void LoadData();
    }
}
