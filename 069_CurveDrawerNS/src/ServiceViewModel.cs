/// <summary>
/// Curve provider that stores curve settings at construction; its main window view model starts
/// unset.
/// </summary>
internal sealed class ServiceViewModel : CurveProvider2
{
   private readonly ICurveSettings _curveSettings;
   private MainWindowViewModel _mainWindowViewModel;

   public ServiceViewModel( ICurveSettings curveSettings )
   {
      _curveSettings = curveSettings;
   }
}
