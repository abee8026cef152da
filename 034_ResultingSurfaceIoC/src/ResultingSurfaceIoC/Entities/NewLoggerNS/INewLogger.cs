/*
 * Progress logging for a Revit UI run: InitAndShow opens it with a default title and three bars,
 * steps are started and finished as EnvStep values, and GetView exposes the WPF Window.
 */
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using System.Windows;

namespace ResultingSurfaceIoC.Entities.NewLoggerNS;

public interface INewLogger
{
  void InitAndShow(UIApplication uiApp, string title = "Create Excavation - Process", int barsCount = 3);
  void StopTimer();
  EnvStep StartNewStep(string name, int secondaryStepsCount = 1, EnvStep currentsStep = null);
  void FinishStep(EnvStep step);
  EnvStep StartNewStep(int childStepsCount = 1, EnvStep currentsStep = null);
  void AppendLog(string text);
  void Close();
  Window GetView();
  void ContinueTimer();

}
