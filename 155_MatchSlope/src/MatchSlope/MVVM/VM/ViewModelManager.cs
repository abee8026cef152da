namespace MatchSlope.MVVM.VM;

/// <summary>
/// Статический класс, отвечающий за передачу данных в WPF из Ревита
/// </summary>
public class ViewModelManager
{
    /// <summary>
    /// Holds only the most recent view model; calls made before SetInstance throw
    /// NullReferenceException.
    /// </summary>
    private static ViewModel viewModel;
    public static void SetInstance(ViewModel viewModel)
    {
        ViewModelManager.viewModel = viewModel;
    }
        
    public static void SetCount(int count)
    {
        viewModel.ElementCount = count;
    }

    public static void CloseWindow()
    {
        viewModel.CloseView();
    }
}
