/*
 * Keeps the open user form in step with the active Revit view: specifying points is enabled only
 * in plan views, assigning cloud points in plan or 3D views, and an additional action the new view
 * cannot use falls back to index 0.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace SetProjectBasePoint.RvtEvents
{
    public static class EventHandlers
    {
		public static void A_ViewActivated(object sender, ViewActivatedEventArgs e)
		{
			// Does nothing while no form is open.
			if (ProjectBasePoint.Modes.UserForm is not null)
			{
				var isFloorPlanView = e.CurrentActiveView is ViewPlan;
				var is3DView = e.CurrentActiveView is View3D;
				var isFloorPlanOr3DView = isFloorPlanView || is3DView;

				ProjectBasePoint.Modes.UserForm.floorPlanSpecifyPointsCmbItem
				.IsEnabled = isFloorPlanView;

				ProjectBasePoint.Modes.UserForm.floorOr3DAssignCloudPointsCmbItem
				.IsEnabled = isFloorPlanOr3DView;

				var shouldHasUserSelection = isFloorPlanOr3DView;

				if (shouldHasUserSelection is true)
				{
					// In a 3D view only index 1 is reset; plan views keep any selection.
					if (isFloorPlanView is false)
					{
						if (ProjectBasePoint.Modes.UserForm.cmbAdditionalActions.SelectedIndex is 1)
							ProjectBasePoint.Modes.UserForm.cmbAdditionalActions.SelectedIndex = 0;
					}
				}

				else
				{
					if (ProjectBasePoint.Modes.UserForm.cmbAdditionalActions.SelectedIndex is 1 or 2)
					{
						ProjectBasePoint.Modes.UserForm.cmbAdditionalActions.SelectedIndex = 0;
					}
				}
			}
    	}
	}
}
