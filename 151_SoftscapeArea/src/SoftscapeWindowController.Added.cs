namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names

internal partial class SoftscapeWindowController
{
    /// <summary>
    /// A loop's planting settings shown in the window, on its UI thread (PostViewUpdate).
    /// </summary>
    private void ApplyViewUpdate(EnvPlantingSettings update)
    {
        viewModel.ApplySnapshot(update);
    }
}
