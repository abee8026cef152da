/*
 * Removes a set of topo points from the Revit document and from the shared point store, and puts
 * them back on Undo. Deletion first deletes the elements the points refer to in one transaction,
 * then removes the points from the store obtained through ServiceLocator. Undo follows the same
 * order: it runs each point's Validate inside a transaction, then restores the points in the
 * store.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataExchangeServer;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class 
	ElementRemovalAction : 
	ICommandItem
{
	private readonly 
		Document 
		document;

	private readonly 
		IList<ITopoPoint> 
		topoPoints;

	public ElementRemovalAction(
		Document 
		document, 
		IList<ITopoPoint> 
		topoPoints)
	{
		this.document
			= 
			document;

		this.topoPoints
			= 
			topoPoints;
	}

	public string Name
		=> 
		ResourceCache.GetString(2099180750);

	public void DeleteDrawingElements()
	{
		DeletePlansElements();
		ServiceLocator.GetTopoPointsStore().RemovePoints(this.topoPoints);
	}

	private void DeletePlansElements()
	{
		using (var 
			t 
			= new Transaction(this.document))
		{
			t.Start(ResourceCache.GetString(2099180767));

			// Points whose ElementId is null have no element to delete and are skipped. When none
			// remain, Delete is not called, but the transaction still commits.
			var 
				elementIdsToDelete 
				= 
				this.topoPoints
					.Select(
						topoPoint => 
							topoPoint.ElementId)
						.Where(
							elId => 
								elId != null)
								.ToList();

			if (elementIdsToDelete.AnyNullSafe())
			{
				this.document.Delete(elementIdsToDelete);
			}

			t.Commit();
		}
	}

	public void Undo()
	{
		RestorePlansElements();
		ServiceLocator.GetTopoPointsStore().RestorePoints(this.topoPoints);
	}

	private void RestorePlansElements()
	{
		using (var 
			t 
			= new Transaction(this.document))
		{
			t.Start(ResourceCache.GetString(2099180767));

			foreach (var topoPoint in this.topoPoints)
			{
				topoPoint.Validate();
			}

			t.Commit();
		}
	}
}
