/*
 * Revit dynamic updater that watches for placed instances of the tool's family. Once enough
 * instances exist while the user has asked to cancel, it posts Escape to Revit to end the running
 * pick. Two document events toggle a flag so that the check is skipped while the document
 * synchronises with central. The family name, the mode and the cancel flag all come from the
 * shared static Data class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DistanceBetweenPoints.Common;
using DistanceBetweenPoints.Common.MultilangManagerNS;

namespace DistanceBetweenPoints.App;

public class Updater : IUpdater
{
	private UpdaterId updaterId;

	private Document doc;

	private bool isSynchronizing;

	public Updater(UIControlledApplication uiControlled)
	{
		updaterId = new UpdaterId(uiControlled.ActiveAddInId, new Guid(Data.UpdaterGUID));
		isSynchronizing = false;
		uiControlled.ControlledApplication.DocumentSynchronizingWithCentral += ControlledApplicationOnDocumentSynchronizingWithCentral;
		uiControlled.ControlledApplication.DocumentSynchronizedWithCentral += ControlledApplicationOnDocumentSynchronizedWithCentral;
	}

	private void ControlledApplicationOnDocumentSynchronizedWithCentral(object sender, Autodesk.Revit.DB.Events.DocumentSynchronizedWithCentralEventArgs e)
	{
		isSynchronizing = false;
	}

	private void ControlledApplicationOnDocumentSynchronizingWithCentral(object sender, Autodesk.Revit.DB.Events.DocumentSynchronizingWithCentralEventArgs e)
	{
		isSynchronizing = true;
	}

	public void Execute(UpdaterData data)
	{
		if (isSynchronizing)
		{
			return;
		}
		doc = data.GetDocument();
		List<FamilyInstance> list = (from FamilyInstance x in new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_GenericModel)
			where x.Symbol.Family?.Name == Data.FamilyName
			select x).ToList();
		// Distance mode needs two instances and other modes need one. For example, Distance mode
		// with 2 instances found gives 2 > 1, so Escape is sent and the cancel flag is cleared.
		int num = ((Data.Mode == Mode.Distance) ? 2 : 1);
		if (list.Count > num - 1 && Data.IsCancelledByUser)
		{
			PressKey.Esc();
			Data.IsCancelledByUser = false;
		}
	}

	public UpdaterId GetUpdaterId()
	{
		return updaterId;
	}

	public ChangePriority GetChangePriority()
	{
		return ChangePriority.FreeStandingComponents;
	}

	public string GetUpdaterName()
	{
		return "DistancePointsUpdater";
	}

	public string GetAdditionalInformation()
	{
		return "DistancePointsUpdater";
	}
}
