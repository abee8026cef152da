/*
 * A sealed DelegateUpdater that adds nothing of its own and passes every constructor argument
 * unchanged to its base.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed class ElementUpdater : DelegateUpdater
{
	public ElementUpdater(UIControlledApplication application, Guid updaterGuid, ChangePriority priority, DelegateUpdater.UpdaterAction action, string ID, string AssemblyName = "")
		: base(application, updaterGuid, priority, action, ID, AssemblyName)
	{
	}
}
