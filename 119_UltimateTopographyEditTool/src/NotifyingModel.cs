using Autodesk.Revit.UI;
using System.ComponentModel;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Raises PropertyChanged for a property name given by the caller; a handler of null is skipped.
/// </summary>
internal sealed class NotifyingModel : INotifyPropertyChanged
{
	private readonly bool isEnabled;

	private readonly IProfileEditor profileEditor;

	private bool isBusy;

	private readonly UIApplication application;

	public event PropertyChangedEventHandler PropertyChanged;

	protected void RaisePropertyChanged(string propertyName)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
}
