/*
 * Handles the external event created in ImportListStarter.Init. When Revit executes it, the
 * current controller is marked idle, its action is reset to Initial and it runs again. With no
 * current controller it does nothing.
 */
using Autodesk.Revit.UI;

namespace ImportList.Common
{
	public class UIControlExternalEventHandler : IExternalEventHandler
	{
		public static ExternalEvent Instance;

		string IExternalEventHandler.GetName()
		{
			return StringLookup.GetString(98262382);
		}

		public void Execute(UIApplication uiapp)
		{
			if (ImportListController.Current != null)
			{
				ImportListController.Current.IsBusy = false;
				ImportListController.Current.CurrentAction = UIAction.Initial;
				ImportListController.Current?.Run();
			}
		}
	}
}
