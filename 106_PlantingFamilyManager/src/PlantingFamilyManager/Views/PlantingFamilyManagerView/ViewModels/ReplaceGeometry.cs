namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels
{
    /// <summary>Which representation of a planting family the modify window is opened for.</summary>
    public enum ReplaceGeometry
    {
        Geometry3d,
        Geometry2d,
        Image
    }
}
