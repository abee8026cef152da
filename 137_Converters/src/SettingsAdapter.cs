/// <summary>
/// Connects the window host interface to a SettingsViewModel supplied later. Until SetViewModel is
/// called it reports not confirmed, ignores counts and returns null settings.
/// </summary>
class SettingsAdapter : IContourWindowHost
{
 private SettingsViewModel viewModel;

 public void SetViewModel(SettingsViewModel viewModel)
 {
  this.viewModel = viewModel;
 }

 public bool IsConfirmed()
 {
  if (viewModel == null) return false;
  return viewModel.WasConfirmed();
 }
 
 public void SetSelectedCount(int count)
 {
  if (viewModel == null) return;
  viewModel.SelectedCount = count;
 }

 public ExtractionOptions GetSettings()
 {
  if (viewModel == null) return null;
  return viewModel.BuildSettings();
 }
}
